using UnityEngine;

/// <summary>
/// A hit target that reacts once, then disables its collider so it cannot be triggered again.
/// </summary>
public class AttackTrigger : InteractableSubject
{
    [SerializeField]
    private Collider2D collider;
    
    // 추가 : 이제 한 번만 상호작용 가능하도록 변경 - 되돌아가면 연출 볼 수 없는 요소가 많아서

    public bool isOnce = true;

    /// <summary>
    /// Returning true accepts the hit. With isOnce set, only the first hit disables the collider,
    /// and the flag is then cleared.
    /// </summary>
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        //++ 한 번만 상호작용 가능하도록 7/4
        if (isOnce) collider.enabled = false;
        isOnce = false;

        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.MovingPlatformTrigger);
        return true;
    }
}
