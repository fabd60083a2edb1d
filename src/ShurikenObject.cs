/*
 * A thrown shuriken. Initialize receives the player, registers its handlers with the base event
 * lists, checks whether it starts inside spikes and launches it with an impulse along its z
 * rotation. FixedUpdate removes it once it is beyond the player's maximum distance and turns it to
 * face its velocity until it hits something. A collision destroys it on hard walls, sticks it into
 * an entity through a ShurikenComponent, or parents it to ground, walls or doors. Every removal
 * goes through TryDestroyShuriken, which runs only once because of currentState, and ends in
 * CleanUp, which destroys the object.
 */
using System;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class ShurikenObject : SkillObject
{
    /// <summary>
    /// TryDestroyShuriken moves the state from None to Destroying, and CleanUp moves it to
    /// Destroyed; both return early once it has moved on.
    /// </summary>
    private enum ShurikenState
    {
        None, Destroying, Destroyed
    }

    public enum ShurikenDisappearType
    {
        None,
        HardWall,
        FadeOut,
        Steam
    }
    
    // States
    public float AdditiveDistance { get; set; }
    public InGameEntity StuckInGameEntity { get; private set; }
    public bool IsInRoom { get; private set; }
    public float CurrentDistance { get; private set; }

    // Culculate
    private Vector2 currentSpeed;
    private float currentDistance;

    // Infomation
    [FoldoutGroup("수치값", "")][SerializeField] private float MoveSpeed;
    [FoldoutGroup("수치값", "")][SerializeField] private float ThrowRange;
    
    [FoldoutGroup("아트 수치값", "")] [SerializeField] private float brightDuration;
    [FoldoutGroup("수치값", "")] [SerializeField] private float fadeOutDuration;

    // Reference
    [FoldoutGroup("레퍼런스", "")] [SerializeField] private GameObject TrailEffect;
    [FoldoutGroup("레퍼런스", "")] [SerializeField] private SpriteRenderer spriteRenderer;
    [FoldoutGroup("레퍼런스", "")] [SerializeField] private Rigidbody2D rigid;
    [FoldoutGroup("레퍼런스", "")] public Collider2D coll; // 임시 공유
    private PlayerStateMachine player;
    private bool isInsideSpike;
    private ShurikenState currentState;

    public ShurikenObject Initialize(PlayerStateMachine Player)
    {
        player = Player;
        currentState = ShurikenState.None;
        HitEvents.Add(OnCollisionEnterEvent);
        TriggerEnterEvents.Add(OnTriggerEnterEvent);
        TriggerExitEvents.Add(OnTriggerExitEvent);
        // A shuriken spawned overlapping spikes ignores spike and steam triggers until it leaves a
        // spike trigger, so it is not destroyed right where it is thrown.
        if (Physics2D.OverlapBox(transform.position, coll.bounds.size, 0, VelvaBex.LayerMask.GetLayerMasks.Spike))
        {
            isInsideSpike = true;
        }

        StartThrow();
        
        
        return this;
    }

    void StartThrow()
    {
        // z 90° gives the velocity (0, MoveSpeed); z 0 gives (MoveSpeed, 0).
        float angle = (transform.eulerAngles.z) * Mathf.Deg2Rad; // 현재 속도의 각도 구함

        currentSpeed.Set(MoveSpeed * Mathf.Cos(angle), MoveSpeed * Mathf.Sin(angle)); // 현재 속도의 값 받아옴

        if (IsHit == false) rigid.AddForce(currentSpeed, ForceMode2D.Impulse); // 대쉬 속도로 움직이도록 함
    }

    void FixedUpdate()
    {
        CurrentDistance = (transform.position - player.transform.position).magnitude;
        // With a maximum of 10 and AdditiveDistance 2, the shuriken is removed once it is more
        // than 12 units from the player; later steps reach the guard in TryDestroyShuriken.
        if (CurrentDistance > (player.combatProfile.ShurikenMaxDistance + AdditiveDistance))
        {
            TryDestroyShuriken(ShurikenDisappearType.None);
        }

        if (IsHit == false)
        {
            // Negating both the y argument and the result gives the velocity's heading; for
            // example, velocity (1,1) gives 45°.
            transform.eulerAngles =
                new Vector3(0, 0, Mathf.Atan2(-rigid.velocity.y, rigid.velocity.x) * Mathf.Rad2Deg * -1);
        }
    }

    void OnTriggerEnterEvent(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Default"))
        {
            // Nothing shown here sets IsInRoom back to false.
            IsInRoom = true;
        }

        if (isInsideSpike == false)
        {
            if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Steam)
            {
                TryDestroyShuriken(ShurikenDisappearType.Steam);
            }

            if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Spike)
            {
                TryDestroyShuriken(ShurikenDisappearType.HardWall);
            }
        }
    }

    void OnTriggerExitEvent(Collider2D _other)
    {
        // Leaving any spike trigger clears the flag, even if another spike collider still
        // overlaps.
        if (_other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Spike)
        {
            isInsideSpike = false;
        }
    }

    void OnCollisionEnterEvent(Collision2D collision)
    {
        // Every collision first stops the shuriken and hides its trail, whatever it hit.
        rigid.velocity = Vector2.zero;
        TrailEffect.SetActive(false);

        if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.HardWall)
        {
            TryDestroyShuriken(ShurikenDisappearType.HardWall);
            return;
        }

        // Set for every collision except hard walls; it stops the heading updates in FixedUpdate.
        IsHit = true;
        InGameEntity e = Singleton<GameManager>.Instance.GetEntity<InGameEntity>(collision.transform);

        // Entities come first; ground, wall and door sticking applies only when the collided
        // transform maps to no entity.
        if (e != null)
        {
            StuckInGameEntity = e;
            if (e is InteractiveDoor interactiveDoor) interactiveDoor.shuriken = this;
            e.RequestComponent<ShurikenComponent>(this, player);
        }
        else if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Ground ||
                 (collision.transform.parent != null && collision.transform.parent.gameObject.CompareTag("Door")) ||
                 collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Wall)
        {
            EventReference stick;
            if (collision.transform.parent != null &&
                collision.transform.parent.gameObject.CompareTag("Door") && 
                collision.transform.parent.TryGetComponent(out Door door))
            {
                door.Shuriken = this;
            }

            Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("ShurikenStick", out stick);
            Singleton<FmodSfxPool>.Instance.Borrow(stick, transform).start();
            GameObject obj = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_Player_KunaiStick").gameObject;
            obj.transform.position = transform.position;
            obj.transform.rotation = transform.rotation;
            // With the collider off, no further collisions arrive; parenting makes the shuriken
            // move with what it stuck to.
            coll.enabled = false;
            // Cleared so that RemoveEntity has no component to detach for a shuriken stuck to
            // plain level geometry.
            StuckInGameEntity = null;
            transform.SetParent(collision.transform);
            
            
        }
        // This also runs for collisions with other layers that neither stick nor destroy.
        player.CheckSkillBuffer();
    }


    public void TryDestroyShuriken(ShurikenDisappearType shurikenDisappearType = ShurikenDisappearType.None)
    {
        // A second request, for example distance and wall in the same step, returns here, so
        // sounds and effects play once.
        if (currentState != ShurikenState.None)
        {
            return;
        }
        currentState = ShurikenState.Destroying;

        // The player queue and the stuck entity are updated at once, even on the fade-out path,
        // where the object lasts until its tweens finish.
        RemoveEntity();

        switch (shurikenDisappearType)
        {
            case ShurikenDisappearType.None:
                JustDestroy();
                break;
            case ShurikenDisappearType.HardWall:
                Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenBounceStone", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object);
                BounceDestroy();
                break;
            case ShurikenDisappearType.FadeOut:
                FadeoutShuriken();
                break;
            case ShurikenDisappearType.Steam:
                Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenBounceSteam", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object);
                BounceDestroy();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(shurikenDisappearType), shurikenDisappearType, null);
        }
    }

    private void BounceDestroy()
    {
        // 파괴 이펙트 재생

        GameObject o = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_Player_KunaiDestroy").gameObject;

        o.transform.position = transform.position;

        CleanUp();
    }

    private void FadeoutShuriken()
    {
        // 발광 이펙트 재생
        spriteRenderer.material.DOFloat(1, "_HitEffectBlend", brightDuration)
            .OnComplete(() =>
            {
                // The object can be destroyed during the brightening tween; this check keeps the
                // fade from starting on a dead or already cleaned-up shuriken.
                if (this == null || currentState == ShurikenState.Destroyed) return;
                spriteRenderer.DOFade(0, fadeOutDuration).OnComplete(CleanUp);
            });
    }

    void JustDestroy()
    {
        // 그냥 파괴
        CleanUp();
    }

    void CleanUp()
    {
        // This guard stops Destroy from being called twice when the fade and another path both
        // reach CleanUp.
        if (currentState == ShurikenState.Destroyed)
        {
            return;
        }
        currentState = ShurikenState.Destroyed;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Also called on plain destruction. If TryDestroyShuriken already ran, the player dequeue
        // runs a second time; the component is cleared only while it still holds this shuriken.
        RemoveEntity();
    }

    /// <summary>
    /// Called from TryDestroyShuriken and again from OnDestroy; it uses the player passed to
    /// Initialize.
    /// </summary>
    private void RemoveEntity()
    {
        player.DequeueShuriken(this);
        if (StuckInGameEntity != null && StuckInGameEntity.GetEntityComponent<ShurikenComponent>()?.ShurikenObject == this)
        {
            StuckInGameEntity.GetEntityComponent<ShurikenComponent>()?.RemoveShuriken();
        }
    }
}
