/*
 * Shakes the camera for damage when a CameraShakeManager exists, refuses health changes, and goes
 * straight to Idle on its first update.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerHitState : PlayerState
{
    private PlayerState previous;
    public override void Enter()
    {
        base.Enter();
        if (Singleton<CameraShakeManager>.Instance != null)
        {
            Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Damaged);
        }
    }
    public override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Health changes are refused while this state is active.
        return false;
    }

    public override IEnumerator Update()
    {
        StateMachine.ChangeState(PlayerStateType.Idle);
        yield break;
    }
}
