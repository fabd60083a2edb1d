/*
 * Runs an object that reacts both to hits and to the player's distance. Start subscribes each
 * listed observer to this subject and caches the player's transform. An accepted health change
 * plays a sound and a camera shake, flips the on/off animation and notifies observers; when the
 * trigger is single-use, it also disables the collider. FixedUpdate checks the player's distance
 * against range on every physics step. Only when the in-range state changes does it fade the
 * sprite outline and fire the enter or leave event.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 상호작용 가능한 오브젝트에 사용하는 스크립트.
/// </summary>
public class InteractableTrigger : InteractableSubject
{
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField]
    List<Observer> observers;

    /// <summary>
    /// When true, the first accepted hit disables coll, so the collider no longer takes part in
    /// collisions.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField]
    bool isOnce = true;
    
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField]
    BoxCollider2D coll;

    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField] 
    SpriteRenderer spriteRenderer;

    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField]
    float alphaTime = 0.5f;
    
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField]
    float range = 5f;

    [FoldoutGroup("이벤트", "")]
    [SerializeField]
    UnityEvent inRangeEvent, outOfRangeEvent;
    [SerializeField]
    Animator ani;
    private bool isOn;

    Transform playerTransform;
    bool prevInRange;
    void Start()
    {
        foreach (var observer in observers)
        {
            observer?.Subscribe(this);
        }

        playerTransform = GameManager.Instance.PlayerStateMachine.transform;
    }

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // A false from the base check returns early, so nothing toggles, plays or notifies.
        bool predict = base.AcceptHealthChange(ref damageInfo);
        if (!predict)
        {
            return false;
        }

        if (isOnce)
        {
            coll.enabled = false;
        }
        
        FMODUnity.EventReference eventRef = new FMODUnity.EventReference();
        FmodSfxPool.Instance.SoundProfile.Object.TryGetValue("Lever", out eventRef);

        var instance = FmodSfxPool.Instance.Borrow(eventRef, transform);
        instance.start();

        CameraShakeManager.Instance.GenerateCameraShake(CameraShakeType.Attack);
        
        // The clip is chosen from the state before the flip. For example, while isOn is true the
        // "On->OFF" clip plays, and then isOn becomes false.
        ani.Play(isOn?"On->OFF":"OFF->ON");
        isOn = !isOn;
        
        NotifyObservers();

        return true;
    }

    private void FixedUpdate()
    {
        bool inRange = Vector3.Distance(transform.position, playerTransform.position) <= range;

        // prevInRange starts false, so a player who begins inside range counts as entering on the
        // first step and fires inRangeEvent.
        if (inRange != prevInRange)
        {
            
            SetOutlineAlpha(inRange?1f:0f, alphaTime);
            
            prevInRange = inRange;

            if (inRange)
            {
                inRangeEvent?.Invoke();
            }
            else
            {
                outOfRangeEvent?.Invoke();
            }
        }
    }

    private void SetOutlineAlpha(float dest, float time)
    {
        // DOFloat tweens the material's _OutlineAlpha to dest over time seconds. Reading
        // renderer.material gives this renderer its own material instance.
        spriteRenderer.material.DOFloat(dest, "_OutlineAlpha", time);
    }
}
