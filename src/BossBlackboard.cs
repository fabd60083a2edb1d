/*
 * The elite boss blackboard. It moves the boss each LateUpdate, either by falling under gravity or
 * by following a curve-shaped dash. It keeps hit points, lives and stamina in a runtime data model
 * that the boss UI displays. Damage, stamina loss and weak-point stacks are turned into branch
 * triggers ("IsHit", "IsGroggy", "IsSpawn") that interrupt the running tree node. The combat
 * setup, listeners, UI and music start in OnTimelineComplete and are torn down in OnDisable.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using VelvaBex.Elite.Animation;
using VelvaBex.SerializableDictionary;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.Rendering.Universal;
using UnityEngine.U2D;
using Random = System.Random;

[Serializable]
public class BossBlackboard : Blackboard
{
    public List<GameObject> InitatedPlatforms => initatedPlatforms;
    /// <summary>
    /// Invoked by OnDead each time a spare life is used up instead of dying.
    /// </summary>
    [FoldoutGroup("이벤트들")] public UnityEvent OnLifeChangedEvent = new();
    [FoldoutGroup("래퍼런스")] public BossCollision2D Collision2D;
    [FoldoutGroup("래퍼런스")] public BossProfile Profile;
    [FoldoutGroup("래퍼런스")] public RotationPart RotationPart;
    [FoldoutGroup("래퍼런스")] public GameObject AttackPoint;
    [FoldoutGroup("래퍼런스")] public GameObject AttackPointCounter;
    
    [FoldoutGroup("래퍼런스")]
    public List<SpriteRenderer> otherRenderers;
    
    /// <summary>
    /// Gravity is added to it each frame. SetVelocity replaces it, teleporting and starting a dash
    /// zero it, and during a curve dash it is set to whatever Collision2D.Move returns.
    /// </summary>
    Vector2 velocity;
    /// <summary>
    /// While this is positive, LateUpdate returns before resetting the weak point. Once it has run
    /// out, the weak point is reset every frame.
    /// </summary>
    private float stackDisappearTimer;
    
    public Vector2 Velocity => velocity;
    public Vector3 StartPosition { get; private set; }

    /// <summary>
    /// While true, neither damage stacking nor a weak-point change fires the "IsHit" trigger.
    /// </summary>
    public bool IsPairing { get; set; }
    /// <summary>
    /// Set when stamina reaches zero and cleared by ResetStamina. While true, stamina does not
    /// regenerate, damage does not stack, stack hits do not skip the node, and knockback does move
    /// the boss.
    /// </summary>
    public bool IsGroggy { get; set; }
    
    public bool IsCurveMovement { get;  set; }
    
    public bool SkipTeleport { get; set; }
    /// <summary>
    /// Multiplies deltaTime for gravity, movement and the collision update; Start sets it to 1.
    /// </summary>
    public float MovementSpeed { get; set; }
    
    /// <summary>
    /// The one voice line that PlayBossVoice keeps hold of, so the next line can cut it off.
    /// </summary>
    public FMOD.Studio.EventInstance StoppableVoiceSound;
    /// <summary>
    /// Set from the profile when combat starts. Change2TeleportReadyAnimation zeroes it, and the
    /// teleport end and final death restore it.
    /// </summary>
    public float Gravity { get; set; }
    /// <summary>
    /// Damage summed since the current pattern started, compared with CounterDamagedThreshold.
    /// </summary>
    public float DamageStacking { get; set; }

    private BossHpUI bossHpUI;
    private BossStaminaUI bossStaminaUI;
    
    /// <summary>
    /// Holds lives, hit points and stamina; both boss UI panels are given it as their model.
    /// </summary>
    private BossRunTimeData bossRunTimeData = new();

    protected List<GameObject> initatedPlatforms = new();
    protected EffectPoolingManager EffectPoolingManager;
    protected RaycastHit2D[] raycastBuffer = new RaycastHit2D[1];
    protected override float MaximumHealth => Profile.MaxHealth;
    
    public override int WeakPoint => EnemyWeakPointComponent.WeakPoint;

    public AnimationCurve DashCurve { get; protected set; }
    public Vector3 DashStartPos { get; protected set; }

    public Vector3 DashTargetPos { get; protected set; }


    /// <summary>
    /// The collider is flipped to match the sign of the x scale, and a scale of zero counts as
    /// facing -1. Phase starts at 1 and is used as a 1-based index into
    /// PhaseChangeHealthPercentages.
    /// </summary>
    private void Start()
    {
        StartPosition = Collision2D.GetCenter();
        Collision2D.Flip(transform.localScale.x > 0 ? 1 : -1);
        MovementSpeed = 1;
        Phase = 1;
    }

    /// <summary>
    /// The collision update always runs first. A dead boss only falls, under Profile.Gravity rather
    /// than the Gravity property, and returns before stamina and weak-point handling.
    /// </summary>
    private void LateUpdate()
    {
        Collision2D.UpdateCollision(MovementSpeed);

        if (IsDead)
        {
            velocity.y -= Profile.Gravity * Time.deltaTime * MovementSpeed;
            Collision2D.Move(velocity * (Time.deltaTime * MovementSpeed));
            return;
        }

        if (!IsCurveMovement)
        {
            CalculatedMovement();
            Collision2D.Move(velocity * (Time.deltaTime * MovementSpeed));
        }
        else
        {
            CalculatCurveMovement();
        }

        if (!IsGroggy)
        {
            // Raises the defence ceiling by StaminaRecover per second. At 5 per second and a 0.02
            // s frame, that is 0.1 per frame. Runtime stamina gains the same amount only while the
            // game's time scale is above zero.
            defenceComponent.SetMaxDefence(defenceComponent.Defence + Profile.StaminaRecover * Time.deltaTime);
            if (Singleton<GameManager>.Instance.TimeManager.TimeScale > 0)
                bossRunTimeData.AddStamina(Profile.StaminaRecover * Time.deltaTime);
        }

        if (stackDisappearTimer > 0)
        {
            stackDisappearTimer -= Time.deltaTime;
            return;
        }

        EnemyWeakPointComponent.ResetWeakPoint();

    }

    /// <summary>
    /// Combat setup after the intro timeline; a boss that is already dead is skipped. It subscribes
    /// the stamina, weak-point and death handlers that OnDisable removes, fills life, stamina and
    /// health from the profile, and shows both UI panels.
    /// </summary>
    public override void OnTimelineComplete(ITimelinePlayer player)
    {
        base.OnTimelineComplete(player);

        if (IsDead) return;
        
        transform.localScale = Vector3.one;

        Animator.enabled = true;
        Blackboard = this;
        defenceComponent.onDefenceChanged.AddListener(OnStaminaChanged);
        defenceComponent.SetMaxDefence(Profile.MaxStamina);
        bossRunTimeData.Initialize(this, Profile.MaxLife);
        Singleton<GameManager>.Instance.SetActiveBossUI(true);
        bossHpUI = Singleton<GameManager>.Instance.GetBossUI<BossHpUI>();
        bossStaminaUI = Singleton<GameManager>.Instance.GetBossUI<BossStaminaUI>();
        bossHpUI.AddModel(bossRunTimeData);
        bossStaminaUI.AddModel(bossRunTimeData);
        bossHpUI.gameObject.SetActive(true);
        bossStaminaUI.gameObject.SetActive(true);
        
        staminaComponent.SetStaminaCost(Profile.StaminaCost);

        EnemyWeakPointComponent.OnWeakPointChanged.AddListener(OnWeakPointChanged);
        onDead.AddListener(OnDead);
        
        Gravity = Profile.Gravity;
        Health = MaximumHealth;
        
        EventReference NextBgm;
        Singleton<BGMManager>.Instance.BGMProfile.bgmInfo.TryGetValue("EliteBoss", out NextBgm);

        // The "EliteBoss" music is started only when it differs from the event now playing, or
        // when the current event's description can't be read, so an already-playing track is not
        // restarted.
        if (Singleton<BGMManager>.Instance.CurrentBGM.getDescription(out var description) ==
            FMOD.RESULT.OK)
        {
            description.getID(out var guid);
            if (guid != NextBgm.Guid)
            {
                Singleton<BGMManager>.Instance.ChangeBGMEvent(NextBgm);
            }
        }
        else
        {
            Singleton<BGMManager>.Instance.ChangeBGMEvent(NextBgm);
        }


    }

    /// <summary>
    /// RemoveAllListeners clears every listener on the defence and weak-point events, not only the
    /// boss's own. The UI references are null if OnTimelineComplete never ran.
    /// </summary>
    protected void OnDisable()
    {
        defenceComponent.onDefenceChanged.RemoveAllListeners();
        EnemyWeakPointComponent.OnWeakPointChanged.RemoveAllListeners();
        onDead.RemoveListener(OnDead);
        Runner.StopAllCoroutines();
        Singleton<GameManager>.Instance.SetActiveBossUI(false);

        bossHpUI?.gameObject.SetActive(false);
        bossStaminaUI?.gameObject.SetActive(false);
    }


    public void SetVelocity(Vector2 velocity)
    {
        this.velocity = velocity;
    }

    /// <summary>
    /// Gravity is subtracted from the vertical speed. With Gravity 30, a 0.02 s frame and speed 1,
    /// the vertical speed drops by 0.6 each frame.
    /// </summary>
    private void CalculatedMovement()
    {
        velocity.y -= Gravity * Time.deltaTime * MovementSpeed;
    }

    /// <summary>
    /// Keeps the collider facing the same way as the mirrored graphics.
    /// </summary>
    public override void CheckFlip()
    {
        var xScale = GFXObject.transform.localScale;
        Collision2D.Flip(xScale.x);
    }

    /// <summary>
    /// DashRadio is the dash's progress, with 1 meaning done. At 1 or more the boss moves straight
    /// onto the target and the dash ends. Otherwise the curve value picks a point between the start
    /// and the target, and the boss moves by the gap from its center. For example, a start of
    /// (0,0), a target of (4,0), a curve value of 0.5 and a center of (1.5,0) give a move of
    /// (0.5,0).
    /// </summary>
    private void CalculatCurveMovement()
    {
        if (!IsCurveMovement) return;
     
            if (Collision2D.DashRadio >= 1)
            {
                var backMovement = (DashTargetPos - Collision2D.GetCenter());
                velocity = Collision2D.Move(backMovement);
                Collision2D.ResetDash();
                IsCurveMovement = false;
                return;
            }

            var evaluate = DashCurve.Evaluate(Collision2D.DashRadio);
            // Vector3.Lerp clamps its t value to 0..1, so curve values outside that range stop at
            // the start or the target.
            var evaluatedStartPosition = (Vector3.Lerp(DashStartPos, DashTargetPos, evaluate) - Collision2D.GetCenter());
            velocity = Collision2D.Move(evaluatedStartPosition);
            // Both ends of the path shift by the ground-snap step, so the rest of the dash follows
            // the terrain.
            var stickDelta = Collision2D.StickToGround(Collision2D.maxStepHeight);
            DashStartPos += stickDelta;
            DashTargetPos += stickDelta;
    }

    /// <summary>
    /// Clears leftover velocity before moving, then faces the boss by where it now stands relative
    /// to its start.
    /// </summary>
    public void OnTeleport(Vector3 targetPosition)
    {
        velocity = Vector3.zero;
        Collision2D.Teleport(targetPosition);
        FlipStartPosition();
    }

    /// <summary>
    /// A distance of zero does nothing. The target is the center plus direction times distance:
    /// moving right by 3 from (1,0) targets (4,0). The time is handed to Collision2D.Dash, which
    /// drives DashRadio.
    /// </summary>
    public void CurveMovement(AnimationCurve curve, float dashDistance, float time, Vector3 direction)
    {
        if (dashDistance == 0) return;
        
        var temp = direction;
        DashCurve = curve;
        DashStartPos = Collision2D.GetCenter();
        DashTargetPos = temp * dashDistance + Collision2D.GetCenter ();
        IsCurveMovement = true;
        velocity = Vector2.zero;
        Collision2D.Dash(time);
    }

    /// <summary>
    /// Each pattern starts with no stacked damage.
    /// </summary>
    public override void OnPatternStart(NodeBT node)
    {
        base.OnPatternStart(node);
        DamageStacking = 0;
    }

    /// <summary>
    /// The count rises with each success. On the third (index 0→1→2→3) it wraps to 0 and fires
    /// "IsSpawn".
    /// </summary>
    public override void OnPatternSuccess()
    {
        base.OnPatternSuccess();

        if (PatternIndex > 2)
        {
            PatternIndex = 0;
            SetBranchTrigger("IsSpawn");
        }
    }

    protected virtual void OnLifeChanged()
    {
        Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.ShurikenChargePointSpawner.SpawnShurikenChargePoint(transform.position, 9);
        var player = Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData;
    }

    
    /// <summary>
    /// While a life remains, one is used up, the runtime hit points are refilled, and the
    /// life-changed hooks run instead of death. Otherwise the boss dies for good: coroutines stop,
    /// it plays the hit animation, moves to the dead layer, falls under profile gravity and hides
    /// its UI.
    /// </summary>
    protected void OnDead(DamageInfo damageInfo)
    {
        
        if (bossRunTimeData.CurrentLife > 0)
        {
            bossRunTimeData.AddLife(-1);
            bossRunTimeData.AddHp(MaximumHealth);
            damageInfo.Amount = -MaximumHealth;
            OnLifeChanged();
            OnLifeChangedEvent?.Invoke();
            return;
        }
        
        ShurikenComponent.ShurikenObject?.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.FadeOut);
        
        Runner.StopAllCoroutines();
        ChangeAnimation(GetAnimationParameter.Hit);
        RotationPart.ActivateRotationHolder(false);
        gameObject.layer = VelvaBex.LayerMask.GetLayer.Dead;
        EnemyWeakPointComponent.ResetWeakPoint();
        RotationPart.NonRotationHolder.transform.localEulerAngles = new Vector3(0, 0, 0);

        Gravity = Profile.Gravity;

        bossHpUI.gameObject.SetActive(false);
        bossStaminaUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each hit also drains stamina by the same amount through the defence component and lowers the
    /// runtime hit points. The phase goes up by at most one per hit. With percentages [0.7, 0.4,
    /// 0.1], a health ratio of 0.65 moves phase 1 to 2, a later 0.35 moves it to 3, and the phase
    /// then stays at 3.
    /// </summary>
    protected override void OnDamaged(DamageInfo damageInfo)
    {
        base.OnDamaged(damageInfo);
        
        var stamina = new DamageInfo { Amount = -damageInfo.Amount };

        defenceComponent.RequestDefence(stamina);
        bossRunTimeData.AddHp(-damageInfo.Amount);

        if (Phase < Profile.PhaseChangeHealthPercentages.Count &&
            Profile.PhaseChangeHealthPercentages[Phase - 1] >= HealthRatio)
        {
            Phase++;   
        }
        // A dash attack that lands on stacked weak points shakes the camera by the stack count,
        // plays a sound only for 1 to 3 stacks, uses up the stacks, flashes, and skips the current
        // node unless the boss is groggy.
        if (damageInfo.AttackType == AttackType.ShurikenDashAttack)
        {
            if (EnemyWeakPointComponent.WeakPoint > 0)
            {
                Singleton<CameraShakeManager>.Instance.ShurikenStackCameraShake(EnemyWeakPointComponent.WeakPoint);
                switch (EnemyWeakPointComponent.WeakPoint)
                {
                    case 1: Singleton<FmodSfxPool>.Instance.PlaySound("StackHit1", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.Player); break;
                    case 2: Singleton<FmodSfxPool>.Instance.PlaySound("StackHit2", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.Player); break;
                    case 3: Singleton<FmodSfxPool>.Instance.PlaySound("StackHit3", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.Player); break;
                }
                EnemyWeakPointComponent.ResetWeakPoint();
                DoHitMaterialRuntime(Profile.HitEffectBrightness, Profile.DashAttackHitEffectTime);
                if (!IsGroggy)
                    SkipAndNextNode();
            }
        }
        else
        {
            if (damageInfo.KnockbackInfo != null)
            {
                // The hit effect is mirrored when the player stands to the right of the boss. The
                // knockback curve uses the knockback power as distance, and it moves the boss only
                // while groggy.
                if (Singleton<GameManager>.Instance.PathFindingManager.Player.transform.position.x >
                    transform.position.x)
                {
                    CreateEffect("Eff_AttackHit", 0f,true);
                }
                else
                {
                    CreateEffect("Eff_AttackHit", 0f);
                }

                Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
                Vector3 knockbackDirection = Vector3.right * damageInfo.KnockbackInfo.DirectionX;
                if (IsGroggy)
                {
                    CurveMovement(damageInfo.KnockbackInfo.Curve, damageInfo.KnockbackInfo.Power,
                        damageInfo.KnockbackInfo.Duration, knockbackDirection);
                }
            }
        }

        if (damageInfo.AttackType == AttackType.CommonAttack)
        {
            Singleton<FmodSfxPool>.Instance.PlaySound("Hit", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
            DoHitMaterialRuntime(Profile.HitEffectBrightness, Profile.AttackHitEffectTime);
        }

        if (damageInfo.AttackType == AttackType.ShurikenDash)
        {
            DoHitMaterialRuntime(Profile.HitEffectBrightness, Profile.ShurikenDashHitEffectTime);
        }
            
        // For example, with a threshold of 50, hits of 30 and 25 reach 55 and fire "IsHit". The
        // sum is reset only at pattern start, so later hits in the same pattern fire it again.
        if (!IsGroggy)
        {
            DamageStacking += damageInfo.Amount;

            if (DamageStacking > Profile.CounterDamagedThreshold && !IsPairing)
            {
                SetBranchTrigger("IsHit");
                Singleton<FmodSfxPool>.Instance.PlaySound("Teleport", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
                Singleton<FmodSfxPool>.Instance.PlaySound("TeleportVoice", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
            }
        }
    }
    
    /// <summary>
    /// Sets the hit blend on every extra renderer at once and clears it after the given time. The
    /// delay and the tween ignore time scale, so the flash still ends while the game is paused.
    /// Renderer.material gives each renderer its own material instance.
    /// </summary>
    public Tween DoHitMaterialRuntime(float bright, float time)
    {
        if (otherRenderers != null)
        {
            foreach (var renderer in otherRenderers)
            {
                renderer.material.SetFloat("_HitEffectBlend",bright);
            }
        }

        return DOVirtual.DelayedCall(time, () =>
        {
            if (otherRenderers != null)
            {
                foreach (var renderer in otherRenderers)
                {
                    renderer.material.SetFloat("_HitEffectBlend",0);
                }
            }
        }, true).SetUpdate(true);
    }


    /// <summary>
    /// The voice goes through PlayBossVoice, so any earlier voice line is cut off.
    /// </summary>
    public void Change2ReloadAnimation()
    {
        Singleton<FmodSfxPool>.Instance.PlaySound("Reload", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        PlayBossVoice("ReloadVoice", this.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        ChangeAnimation(GetAnimationParameter.Reload);
    }

    /// <summary>
    /// Zeroing gravity holds the boss in place until Change2TeleportEndAnimation restores the
    /// profile value.
    /// </summary>
    public void Change2TeleportReadyAnimation()
    {
        Singleton<FmodSfxPool>.Instance.PlaySound("Teleport", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        Singleton<FmodSfxPool>.Instance.PlaySound("TeleportVoice", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        Gravity = 0;
        ChangeAnimation(GetAnimationParameter.TeleportReady);
    }

    public void Change2TeleportEndAnimation()
    {
        Singleton<FmodSfxPool>.Instance.PlaySound("TeleportEnd", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        PlayBossVoice("TeleportEndVoice", this.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        Gravity = Profile.Gravity;
        ChangeAnimation(GetAnimationParameter.TeleportEnd);
    }

    /// <summary>
    /// A previous voice that is still valid is returned to the pool first, so at most one stoppable
    /// voice plays at a time.
    /// </summary>
    public void PlayBossVoice(string refName, Transform refTransform, SerializableDictionary<string, EventReference> soundProfile)
    {
        if (StoppableVoiceSound.isValid())
        {
            Singleton<FmodSfxPool>.Instance.Return(StoppableVoiceSound);
        }

        StoppableVoiceSound = Singleton<FmodSfxPool>.Instance.PlaySound(refName, refTransform,
            soundProfile: soundProfile);
    }
    
    /// <summary>
    /// Ignored while groggy. The first change that brings runtime stamina to zero or below turns
    /// groggy on and fires "IsGroggy".
    /// </summary>
    protected void OnStaminaChanged(DamageInfo damageInfo)
    {
        if (IsGroggy)
            return;

        bossRunTimeData.AddStamina(damageInfo.Amount);
        if (bossRunTimeData.CurrentStamina <= 0)
        {
            IsGroggy = true;
            SetBranchTrigger("IsGroggy");
        }
    }

    /// <summary>
    /// Leaves the groggy state and adds a full MaxStamina to the runtime stamina.
    /// </summary>
    public void ResetStamina()
    {
        IsGroggy = false;
        bossRunTimeData.AddStamina(bossRunTimeData.MaxStamina);
    }

    /// <summary>
    /// Takes a pooled effect, places it at the boss, rotates it about z by the angle, and mirrors
    /// it on x when isFlip is set.
    /// </summary>
    public GameObject CreateEffect(string name, float angle, bool isFlip = false, bool isTimeScale = true)
    {
        var effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager
            .CreateObject(name, isTimeScale);
        effect.transform.position = transform.position;
        effect.transform.localEulerAngles = new Vector3(0, 0, angle);
        effect.transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1);
        return effect;
    }

    /// <summary>
    /// Restarts the stack-disappear countdown that LateUpdate runs. For a stuck hit, WeakPoint is
    /// used as a 1-based index into WeakPointRangeScale, so it must be between 1 and that array's
    /// length. The hit then interrupts the node unless the boss is pairing.
    /// </summary>
    protected void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        CurrentNode?.PrintLog("약점 노출");
        Singleton<GameManager>.Instance.PlayerStateMachine.ResetGamePadSnapTarget();
        stackDisappearTimer = Singleton<GameManager>.Instance.PlayerStateMachine.combatProfile.ShurikenStackDisappearTime;
        
        if (weakPointInfo.IsStick)
        {
            EnemyWeakPointComponent.WeakPointHit(Profile.WeakPointRangeScale[EnemyWeakPointComponent.WeakPoint - 1]);
        }

        if (!IsPairing)
        {
            SetBranchTrigger("IsHit");
            Singleton<FmodSfxPool>.Instance.PlaySound("Teleport", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
            Singleton<FmodSfxPool>.Instance.PlaySound("TeleportVoice", this.transform, soundProfile:Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        }
    }

    /// <summary>
    /// Mirrors the graphics when the start position lies left of the collider's current center.
    /// </summary>
    public void FlipStartPosition()
    {
        Flip(StartPosition.x < Collision2D.GetCenter().x);
    }
}
