/*
 * Controls the player character as a state machine: it turns input into queued state changes and
 * velocity, and moves the collider once per frame. Input arrives through the controller's
 * OnInputAction event, and InputActionEvent hands each key to a handler that checks flags,
 * cooldowns and stamina before calling LateChangeState. Update refreshes InputDir, regenerates
 * stamina, lets the collision component pick the next state, and updates gamepad aim, weak-point
 * targeting and facing. LateUpdate then moves the player by one of three paths: a curve move with
 * gravity, a curve move from dashStartPos toward DashTargetPos, or ordinary run, jump and climb
 * physics. Collision callbacks subscribed in OnEnable adjust velocity and climb state mid-move.
 * Scene-change listeners and timeline callbacks take input and physics away from the player and
 * give them back.
 */
using Cinemachine;
using DG.Tweening;
using VelvaBex;
using Eflatun.SceneReference;
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using UnityEngine.Rendering.Universal;
using LayerMask = VelvaBex.LayerMask;

/// <summary>
/// Unity adds a PlayerInputController whenever this component is added, so one is always on the
/// object. The base class supplies the Entity, Collision2D, Animator, TimeScale, the current state
/// and the ChangeState, LateChangeState and GetState calls used throughout.
/// </summary>
[RequireComponent(typeof(PlayerInputController))]
public class PlayerStateMachine : StateMachine<PlayerStateType, PlayerState, PlayerStateMachine, PlayerInGameEntity, PlayerCollision2D>, ITimelineListener
{
    /// <summary>
    /// Created with the object, so it exists before Awake runs Initialize, which binds it to this
    /// machine; it holds the HP, stamina, money and skill points read by the input handlers.
    /// </summary>
    public PlayerRunTimeData PlayerRunTimeData { get; private set; } = new();

    /// <summary>
    /// The machine begins in Idle.
    /// </summary>
    protected override PlayerStateType StartStateTypeType => PlayerStateType.Idle;
    /// <summary>
    /// Scratch buffer shared by every linecast, raycast and boxcast here; the non-allocating calls
    /// report at most 5 hits, and most callers only test whether the count is zero.
    /// </summary>
    private readonly RaycastHit2D[] _raycastBuffer = new RaycastHit2D[5];            // 레이캐스트 버퍼
    /// <summary>
    /// Shared by CheckContactWeakPointRange and CheckWeakPointEntityByAim in the same frame; the
    /// first copies its results into weakRangeDictionary before the second overwrites the buffer.
    /// </summary>
    private readonly Collider2D[] _colliderBuffer = new Collider2D[10];              // 콜라이더 버퍼 
    /// <summary>
    /// A separate buffer for AcquireSnapTarget, so gamepad snap searches do not overwrite the
    /// weak-range overlap results in the first one.
    /// </summary>
    private readonly Collider2D[] _colliderBuffer2 = new Collider2D[10];
    /// <summary>
    /// One cached wait reused for every blink step; BlinkCoroutine adds 0.1 to its elapsed time per
    /// step to match it.
    /// </summary>
    private readonly WaitForSeconds blinkWait = new WaitForSeconds(0.1f);

    /// <summary>
    /// Shurikens currently out. CreateShuriken adds to it and DequeueShuriken removes; teleport and
    /// skill checks pick the one with the largest CurrentDistance.
    /// </summary>
    public List<ShurikenObject> ThrowingShurikens { get; private set; } = new List<ShurikenObject>();

    /// <summary>
    /// Rebuilt every frame. Each key is the grandparent transform of a weak-range trigger the
    /// player touches, and aim and snap checks accept a target only if its transform is one of
    /// these keys.
    /// </summary>
    private readonly Dictionary<Transform, GameObject> weakRangeDictionary = new(16);

    /// <summary>
    /// Holds the sprite renderer; CheckFlip mirrors it by the sign of its x scale.
    /// </summary>
    [FoldoutGroup("레퍼런스", "[빌트인 정보]")][SerializeField] public GameObject GFX;
    [FoldoutGroup("레퍼런스", "[빌트인 정보]")][SerializeField] ShurikenObject ShurikenObject;
    /// <summary>
    /// Detached from its parent in Initialize so it can sit at the selected enemy's center in world
    /// space.
    /// </summary>
    [FoldoutGroup("레퍼런스", "[빌트인 정보]")][SerializeField] public PlayerWeakMarkPoint WeakMarkObject;
    [FoldoutGroup("레퍼런스", "")][HideInInspector] public PlayerInputController inputController;
    [FoldoutGroup("레퍼런스", "")] public PlayerCombatProfile combatProfile;
    [FoldoutGroup("레퍼런스", "")][SerializeField] public PlayerPhysicsProfile PhysicsProfile;

    [FoldoutGroup("레퍼런스", "")][SerializeField] public Transform RewardTarget;         // 보상 도착 지점 번역용
    /// <summary>
    /// Hidden while a scene is changing and shown again after the change.
    /// </summary>
    [FoldoutGroup("레퍼런스", "")][SerializeField] public GameObject FollowEffectObject;
    /// <summary>
    /// Its start color is tinted each frame by the remaining buff duration in ControlWindBuffGfx.
    /// </summary>
    [FoldoutGroup("레퍼런스", "")][SerializeField] ParticleSystem MoveSpeedBuffTrailEffect;

    /// <summary>
    /// The enemy whose weak point is targeted; while it is set, an Attack input starts DashAttack
    /// against it.
    /// </summary>
    public CharacterInGameEntity NowSelectedEntity { get; private set; }
    /// <summary>
    /// Refreshed from the controller at the start of each Update; OnInputDash also samples it at
    /// once so the dash uses the current stick.
    /// </summary>
    [HideInInspector] public Vector2 InputDir = new(0, 0);

    /// <summary>
    /// Counts down in UpdateStateVariables; CanPerformThrow and CheckThrowBuffer refuse a throw
    /// while it is above zero.
    /// </summary>
    public float ThrowShurikenCoolTime { get; set; }
    public bool IsInit { get; set; }

    /// <summary>
    /// Set back to true on landing and on grabbing a wall.
    /// </summary>
    public bool CanAirAttack { get; set; } = true;

    private SpriteRenderer playerSpriteRenderer;
    /// <summary>
    /// Last frame's selection, kept so CheckWeakPosition can take the mark off a target that is no
    /// longer selected.
    /// </summary>
    private CharacterInGameEntity beforeSelectedEntity;
    private float AttackTimeCoolTimeBuffer;
    private Coroutine blinkCoroutine;
    /// <summary>
    /// Color captured when a blink starts; only its alpha is changed by the blink steps.
    /// </summary>
    private Color cachedSpriteColor;
    private Coroutine cloakingCoroutine;
    private Vector3 illusionPos;
    private ContactFilter2D _weakRangeFilter;
    public bool isInvisible { get; set; } = false;   // 은신 스킬로 인해 들어오는 파라미터
    public bool isInFog { get; set; } = false;       // 안개 내부 들어있다는 파라미터      
    public string TimeAttack { get; private set; }

    public Vector3 Velocity => velocity;
    public float TargetVelocityX { get; set; }
    /// <summary>
    /// Copied into each new shuriken before its Initialize call.
    /// </summary>
    public float AdditiveShurikenDistance { get; set; } = 0f;
    /// <summary>
    /// While true, rising gravity is scaled by decreaseJumpHoldingScale; OnJumpUp sets it and
    /// OnJumpDown clears it.
    /// </summary>
    public bool isJumpHolding { get; set; } = false;

    /// <summary>
    /// Nonzero only after a balloon-up teleport; while set it replaces normal gravity and the fall
    /// speed cap is skipped. ResetGravity clears it.
    /// </summary>
    private float ShurikenBalloonGravity { get; set; }
    public bool OnClimbThrow = false;

    /// <summary>
    /// The time scale FrameStop saves before freezing time and restores afterwards.
    /// </summary>
    private float TimeScaleAmount;

    private Camera mainCamera;

    /// <summary>
    /// End point of the current curve move. Step climbing, input steering and ground sticking shift
    /// it during the move.
    /// </summary>
    private Vector3 DashTargetPos { get; set; }
    /// <summary>
    /// An absolute Time.time stamp; a dash is allowed only once the clock passes it.
    /// </summary>
    public float CurrentDashCoolTime { get; private set; }

    public Cinemachine.CinemachineVirtualCamera VirtualCamera { get; set; }
    /// <summary>
    /// Filled by ClimbJump or OnUpSideCorner; HandleClimb holds velocity.x to its x while a corner
    /// or climb jump lasts.
    /// </summary>
    private Vector2 wallClimbJumpVelocity;

    /// <summary>
    /// Derived in Start from the physics profile. With maxJumpHeight 4, timeToJumpApex 0.4 and
    /// minJumpHeight 1, gravity is -8 / 0.16 = -50, maxJumpVelocity is 50 × 0.4 = 20 and
    /// minJumpVelocity is sqrt(2 × 50 × 1) = 10.
    /// </summary>
    private float maxJumpVelocity;
    private float minJumpVelocity;
    private float gravity;
    /// <summary>
    /// Progress from 0 to 1 along the acceleration or deceleration curve; it is clamped each frame
    /// and zeroed by teleports, wall clinging and velocity resets.
    /// </summary>
    private float curveTime;
    /// <summary>
    /// Time until which a mouse weak-point selection survives after the cursor leaves the target.
    /// </summary>
    private float dashTargetBuffer;
    private AnimationCurve dashMoveCurve;
    /// <summary>
    /// A one-shot flag used up by the next OnTeleport, which then launches the player upward.
    /// </summary>
    private bool canShurikenBalloonUp;
    /// <summary>
    /// Counts down in Update; OnInputSkill2 refuses a strong attack while it is above zero.
    /// </summary>
    public float strongAttackCoolTime;
    /// <summary>
    /// Units per second. Each move multiplies it by Time.deltaTime and the local TimeScale.
    /// </summary>
    private Vector3 velocity;
    /// <summary>
    /// Start point of the current curve move; shifted together with DashTargetPos so the curve
    /// keeps its shape.
    /// </summary>
    private Vector3 dashStartPos;
    /// <summary>
    /// Time until which a throw press stays buffered; an Attack input zeroes it.
    /// </summary>
    private float throwInputBufferTime;
    public EventInstance DeadSnapShot;
    private Vector3 enemyPosition;
    /// <summary>
    /// In unscaled seconds. A skill input arriving within 0.02 s after a throw input is ignored by
    /// OnInputSkill.
    /// </summary>
    private const float INPUT_DUPLICATE_THRESHOLD = 0.02f;
    /// <summary>
    /// Starts far in the past so the first skill input is never filtered.
    /// </summary>
    private float _lastThrowInputTime = -999f;
    /// <summary>
    /// While true, LateUpdate does not move the player. It is set during scene changes and by
    /// timeline bindings.
    /// </summary>
    private bool physicalBinding;
    /// <summary>
    /// Mirrors the timeline's render binding; the Animator is disabled while it is true.
    /// </summary>
    private bool renderAnimationBinding;

    public void PlatformDown()
    {
        Collision2D.PlatformDown();
    }
    /// <summary>
    /// HasFlag is true only when every bit in flags is set; a state missing from the map counts as
    /// having no flags.
    /// </summary>
    public bool CheckStateFlag(PlayerStateFlags flags)
    {
        if (!PlayerFlags.PlayerStateFlagsMap.ContainsKey(CurrentStateType))
            return false;

        return PlayerFlags.PlayerStateFlagsMap[CurrentStateType].HasFlag(flags);
    }

    /// <summary>
    /// Same test as CheckStateFlag, keyed by the collision component's current type instead of the
    /// state.
    /// </summary>
    public bool CheckPhysicsFlag(PlayerPhysicsFlags flags)
    {
        if (!PlayerFlags.PlayerPhysicsFlagsMap.ContainsKey(Collision2D.CollisionType))
            return false;

        return PlayerFlags.PlayerPhysicsFlagsMap[Collision2D.CollisionType].HasFlag(flags);
    }
    /// <summary>
    /// Called from Awake after Entity.Initialize. IsInit stays false until every step below has
    /// run.
    /// </summary>
    private void Initialize()
    {
        IsInit = false;

        PlayerRunTimeData.Initialize(this);
        // Looks up the virtual camera under the main camera, so a main camera must exist when
        // Awake runs.
        VirtualCamera = Camera.main.GetComponentInChildren<CinemachineVirtualCamera>();
        WeakMarkObject.transform.parent = null;    // 부모 객체 참조 해제
        WeakMarkObject.SetActivate(false, true);
        TimeScale = 1f;
        mainCamera = Camera.main;
        #region 입력 바인딩
        // Subscribed once, here in Awake; every press and release the controller reports reaches
        // InputActionEvent.
        inputController.OnInputAction += InputActionEvent;

        AdditiveShurikenDistance = 0f;

        _weakRangeFilter = new ContactFilter2D();
        // The layer index is shifted into a single-bit mask. useTriggers lets the overlap see the
        // weak-range trigger colliders.
        _weakRangeFilter.SetLayerMask(1 << LayerMask.GetLayer.WeakRange);
        _weakRangeFilter.useTriggers = true;
        #endregion

        IsInit = true;
    }

    /// <summary>
    /// With a scene root, input is cut and LateUpdate stops moving the player until
    /// OnAfterSceneChanged.
    /// </summary>
    private void OnBeforeSceneChanged(SceneRoot currentRoot)
    {
        if (currentRoot != null)
        {
            inputController.SetInputable(false);
            physicalBinding = true;

            Entity.IsInvincible = true;
            Entity.BuffInfo.Reset();

            Collision2D.Reset();

            FollowEffectObject.SetActive(false);
            StopBlinkEffect();
            // Set again because StopBlinkEffect, just above, always clears invincibility.
            Entity.IsInvincible = true;
        }
        // An Animator left off by a render binding with no timeline playing is restored through
        // OnTimelineComplete(null); that call also turns input back on and clears physicalBinding.
        if (!IsTimelinePlaying && Animator.enabled == false)
        {
            OnTimelineComplete(null);
        }
    }

    /// <summary>
    /// Input state from the old scene is dropped and physics is resumed before the player is
    /// placed.
    /// </summary>
    private void OnAfterSceneChanged(SceneRoot currentRoot)
    {
        inputController.ClearLastInputState();
        physicalBinding = false;

        if (currentRoot.PlayerSpawnPoint != null)
        {
            // A dead player's collider is off (PlayerDeadState), and the bounds of a disabled collider are
            // empty; the teleport measures from them, so the collider is on again first.
            Collision2D.Collider2D.enabled = true;
            // A saved spawn point other than zero moves the scene's spawn point and restores the
            // saved facing. A checkpoint, handled next, overrides it because it is written later.
            if(Singleton<GameManager>.Instance.DataManager.OutGameData.SpawnPoint != Vector3.zero)
            {
                currentRoot.PlayerSpawnPoint.position = Singleton<GameManager>.Instance.DataManager.OutGameData.SpawnPoint;
                Flip(Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDirectionX);
            }
            // A SceneTrigger's check point places the player in the scene it moved to, once.
            if (PlayerRunTimeData.CheckPointInfo.isInfo)
            {
                currentRoot.PlayerSpawnPoint.position = PlayerRunTimeData.CheckPointInfo.checkPoint;
                PlayerRunTimeData.CheckPointInfo.isInfo = false;
            }

            // Menu scenes put the player at the world origin. Other scenes teleport to the spawn
            // point and then pull the player down onto ground, with a reach of 10 instead of the
            // step height used while dashing.
            if (currentRoot.PlayMode == PlayMode.MenuMode)
            {
                OnTeleport(Vector3.zero);
            }
            else
            {
                OnTeleport(currentRoot.PlayerSpawnPoint.position);
                Collision2D.StickToGround(10f);
                // The teleport turns the player the way it moved; a saved facing is put back.
                if (Singleton<GameManager>.Instance.DataManager.OutGameData.SpawnPoint != Vector3.zero)
                    Flip(Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDirectionX);
            }
        }

        // Only game-mode scenes make the player vulnerable again and restore HP from the saved
        // story-mode value.
        if(currentRoot.PlayMode == PlayMode.GameMode)
        {
            Entity.IsInvincible = false;
            PlayerRunTimeData.SetPlayerHp(Singleton<GameManager>.Instance.DataManager.OutGameData.StoryModeHp);

            // The warp delta is the gap from the camera to the player plus 2.9 up, flattened to z
            // = 0, so Cinemachine moves the camera with the teleport instead of damping across the
            // level.
            Vector3 dampingOffset = (transform.position - VirtualCamera.transform.position) + new Vector3(0, 2.9f, 0);
            dampingOffset.z = 0;
            VirtualCamera.OnTargetObjectWarped(transform, dampingOffset);

            // Registers with the time manager again, and ChangeTimeScale(1) returns both local and
            // global time to normal.
            Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
            ChangeTimeScale(1f);
        }

        FollowEffectObject.SetActive(true);
    }

    /// <summary>
    /// Runs after the transition finishes. A dead player is brought back either at once or through
    /// the Spawn state.
    /// </summary>
    private void OnAfterSceneTransition(SceneRoot currentRoot)
    {
        if (CheckStateFlag(PlayerStateFlags.Dead))
        {
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);

            // In a menu scene the player revives on the spot: saved facing, collider on, the death
            // snapshot parameter back to 0, the dead flag cleared, input on, then Idle.
            if (currentRoot.PlayMode == PlayMode.MenuMode)
            {
                Flip(Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDirectionX);
                Collision2D.Collider2D.enabled = true;
                Singleton<BGMManager>.Instance.DieSnapShot.setParameterByName("Snapshot_Player_Dead", 0, false);
                Entity.IsDead = false;
                inputController.SetInputable(true);
                LateChangeState(PlayerStateType.Idle);
            }
            else
            {
                LateChangeState(PlayerStateType.Spawn);
            }

            return;
        }

        // Without a timeline, input returns here and the collider is left as it is; when a
        // timeline is playing, input stays off and the collider is switched on.
        if (IsTimelinePlaying == false)
        { inputController.SetInputable(true); return; }

        Collision2D.Collider2D.enabled = true;
    }

    protected override void OnBeforeStateInitialize(PlayerState state)
    {
        base.OnBeforeStateInitialize(state);
        // Each state receives the combat profile before the base initializes it.
        state.Profile = combatProfile;
    }

    /// <summary>
    /// The base handler runs even when the player is invincible; the early return only skips the
    /// player's own reaction.
    /// </summary>
    protected override void OnDamaged(DamageInfo _damageInfo)
    {
        base.OnDamaged(_damageInfo);
        if (Entity.IsInvincible)
        {
            return;
        }

        #region 대미지 처리
        // Every hit reduces HP. Knockback hits also move the player along the knockback curve
        // before blink and the Hit state.
        PlayerRunTimeData.AddPlayerHp(-(int)_damageInfo.Amount);

        if (Singleton<CameraShakeManager>.Instance != null)
            Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Damaged);

        CreateEffect("Eff_Player_Hit", 0, false, true);
        Singleton<FmodSfxPool>.Instance.PlaySound("Hit", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
        #region 데미지 처리-넉백 없음

        // Death queues the Dead state with the second argument set and returns before blink,
        // knockback and Hit.
        if (PlayerRunTimeData.PlayerHp <= 0)
        {
            LateChangeState(PlayerStateType.Dead, true);
            return;
        }
        #endregion
        if (_damageInfo.KnockbackInfo != null)
        {
            #region 데미지 처리-넉백 있음
            // Knockback runs along the x axis only. With DirectionX -1 and Power 3 the player
            // moves 3 units left over Duration, following the knockback's curve through the curve
            // move path.
            var movePos = _damageInfo.KnockbackInfo.DirectionX * Vector3.right;
            SetCurveMovement(Collision2D.GetCenter(), movePos * _damageInfo.KnockbackInfo.Power + Collision2D.GetCenter(), _damageInfo.KnockbackInfo.Curve, _damageInfo.KnockbackInfo.Duration);
            #endregion
        }
        #endregion
        // Two seconds of blinking, which also keeps the player invincible for that time.
        StartBlinkEffect(2f);
        LateChangeState(PlayerStateType.Hit);
    }

    protected override void OnDead(DamageInfo damageInfo)
    {
        base.OnDead(damageInfo);
        Singleton<FmodSfxPool>.Instance.PlaySound("DieSnapShot", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
    }


    /// <summary>
    /// A running blink is stopped and restarted, so a new hit restarts the full duration.
    /// </summary>
    private void StartBlinkEffect(float duration)
    {
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
        }
        cachedSpriteColor = playerSpriteRenderer.color;
        Entity.IsInvincible = true;
        blinkCoroutine = StartCoroutine(BlinkCoroutine(duration));
    }

    /// <summary>
    /// elapsed counts steps rather than measuring time: each step adds 0.1 to match blinkWait. A
    /// duration of 2 gives 20 steps, with alpha alternating 0.1 and 1 starting at 0.1. Because the
    /// wait uses scaled time, a global time scale of 0 holds the blink.
    /// </summary>
    private IEnumerator BlinkCoroutine(float duration)
    {
        float elapsed = 0f;
        bool isFaded = false;

        while (elapsed < duration)
        {
            cachedSpriteColor.a = isFaded ? 1 : 0.1f;
            playerSpriteRenderer.color = cachedSpriteColor;

            isFaded = !isFaded;
            elapsed += 0.1f;

            yield return blinkWait;
        }

        // The blink always ends fully opaque, and invincibility ends with it.
        cachedSpriteColor.a = 1f;
        playerSpriteRenderer.color = cachedSpriteColor;
        blinkCoroutine = null;
        Entity.IsInvincible = false;
    }

    /// <summary>
    /// Clears invincibility even when no blink is running. This also ends invincibility granted by
    /// other code.
    /// </summary>
    private void StopBlinkEffect()
    {
        Entity.IsInvincible = false;
        // The color is restored only when a blink was running, because outside a blink the alpha
        // was never changed.
        if (blinkCoroutine != null)
        {
            StopCoroutine(blinkCoroutine);
            blinkCoroutine = null;
            cachedSpriteColor.a = 1f;
            playerSpriteRenderer.color = cachedSpriteColor;
        }
    }

    /// <summary>
    /// Applies a scale pushed to this object so that collision and animation speed follow it.
    /// </summary>
    public override void OnTimeScaleChanged(float timeScale)
    {
        TimeScale = timeScale;
        Collision2D.TimeScale = timeScale;
        Animator.speed = timeScale;
    }
    /// <summary>
    /// Sets the local scale first, then forwards it, with isLate, to the time manager.
    /// </summary>
    public void ChangeTimeScale(float scale, bool isLate = false)
    {
        TimeScale = scale;
        Collision2D.TimeScale = scale;
        Singleton<GameManager>.Instance.TimeManager.SetTimeScale(TimeScale, isLate);
    }

    public void StartFrameStop(int stopFrame, Action action = null)
    {
        StartCoroutine(FrameStop(stopFrame, action));
    }

    /// <summary>
    /// Freezes local time for stopFrame fixed steps of real time. For example, 3 frames at 0.02 s
    /// wait 0.06 s. The time scale in effect before the stop is then restored; a stop that starts
    /// while another holds time at 0 keeps the first saved value.
    /// </summary>
    public IEnumerator FrameStop(int stopFrame, Action action = null)
    {
        // A frame stop that starts while time is already at 0 keeps the earlier saved value
        // instead of saving 0.
        if (Singleton<GameManager>.Instance.TimeManager.TimeScale != 0f)
            TimeScaleAmount = Singleton<GameManager>.Instance.TimeManager.TimeScale;
        ChangeTimeScale(0f);
        yield return new WaitForSecondsRealtime(Time.fixedUnscaledDeltaTime * stopFrame);
        ChangeTimeScale(TimeScaleAmount);
        // The callback runs only after time has been restored.
        action?.Invoke();
        yield break;
    }

    /// <summary>
    /// Looks for an object entity on the transform and then on its parent; anything else is
    /// ignored. The knockback direction is the player's facing.
    /// </summary>
    public void ObjectInteract(Transform _transform, AttackType attackType, float _damageAmount = 10)
    {
        if (!transform)
            return;

        var entity = Singleton<GameManager>.Instance.GetEntity<ObjectInGameEntity>(_transform);

        if (entity == null)
        {
            entity = Singleton<GameManager>.Instance.GetEntity<ObjectInGameEntity>(_transform.parent);
        }

        if (entity == null)
        {
            return;
        }

        var knockBackInfo = new KnockbackInfo()
        {
            DirectionX = GetFaceDirection()
        };

        var damageInfo = new DamageInfo()
        {
            Amount = _damageAmount,
            Source = Entity,
            AttackType = attackType,
            KnockbackInfo = knockBackInfo
        };

        entity.RequestDamage(damageInfo);
    }

    /// <summary>
    /// Same as the overload above, but the caller supplies the knockback direction;
    /// ShurikenTeleport passes the direction it traveled.
    /// </summary>
    public void ObjectInteract(Transform _transform, AttackType attackType, float dirX, float _damageAmount = 10)
    {
        if (!transform)
            return;

        var entity = Singleton<GameManager>.Instance.GetEntity<ObjectInGameEntity>(_transform);

        if (entity == null)
        {
            entity = Singleton<GameManager>.Instance.GetEntity<ObjectInGameEntity>(_transform.parent);
        }

        if (entity == null)
        {
            return;
        }

        var knockBackInfo = new KnockbackInfo()
        {
            DirectionX = dirX
        };

        var damageInfo = new DamageInfo()
        {
            Amount = _damageAmount,
            Source = Entity,
            AttackType = attackType,
            KnockbackInfo = knockBackInfo
        };

        entity.RequestDamage(damageInfo);
    }

    /// <summary>
    /// The new shuriken starts at the collider center and is rotated angle degrees about z.
    /// AdditiveDistance is set before Initialize is called, and the shuriken is tracked in
    /// ThrowingShurikens.
    /// </summary>
    public void CreateShuriken(float angle)
    {
        var newShiriken = Instantiate(ShurikenObject);
        newShiriken.transform.position = GetColliderCenter();
        newShiriken.transform.eulerAngles = new Vector3(0, 0, angle);

        newShiriken.AdditiveDistance = AdditiveShurikenDistance;

        newShiriken.Initialize(this);

        ThrowingShurikens.Add(newShiriken);
    }

    /// <summary>
    /// List.Remove returns false and changes nothing when the shuriken is not in the list.
    /// </summary>
    public void DequeueShuriken(ShurikenObject shurikenObject)
    {
        ThrowingShurikens.Remove(shurikenObject);
    }

    public void CameraStop(float _timer)
    {
        // A second call replaces the stored coroutine while the first keeps running.
        CameraStopCoroutine = StartCoroutine(CameraStopRoutine(_timer));
    }

    public Coroutine CameraStopCoroutine { get; private set; }
    /// <summary>
    /// Follow is detached and the camera is pinned to where it stood for _timer seconds, rechecked
    /// once per physics step.
    /// </summary>
    IEnumerator CameraStopRoutine(float _timer)
    {
        var originFollow = VirtualCamera.Follow;
        VirtualCamera.Follow = null;

        var fixedPos = mainCamera.transform.position;
        var runTime = 0f;

        while (runTime < _timer)
        {
            mainCamera.transform.position = fixedPos;
            runTime += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
        // If the original follow target is gone or inactive, the camera follows the player
        // instead.
        if (originFollow == null || originFollow.gameObject.activeSelf == false)
        {
            VirtualCamera.Follow = transform;
        }
        else
        {
            VirtualCamera.Follow = originFollow;
        }
        CameraStopCoroutine = null;
    }

    public void ChargedMoneyPoint(int value)
    {
        PlayerRunTimeData.AddMoney(value);
    }

    public void UpdatePlayerHp(float value)
    {
        Entity.Health = value;
    }

    /// <summary>
    /// Maps the grandparent of each weak-range trigger the player's collider overlaps (up to 10) to
    /// that trigger's GameObject, keeping the first when several share a grandparent. It returns
    /// whether any were found.
    /// </summary>
    bool CheckContactWeakPointRange()
    {
        weakRangeDictionary.Clear();
        var count = Physics2D.OverlapCollider(Collision2D.Collider2D, _weakRangeFilter, _colliderBuffer);
        for (int i = 0; i < count; i++)
        {
            var collider = _colliderBuffer[i];

            if (!weakRangeDictionary.ContainsKey(collider.transform.parent.parent))
            {
                weakRangeDictionary.Add(collider.transform.parent.parent, collider.gameObject);
            }
        }

        return weakRangeDictionary.Count > 0;
    }

    /// <summary>
    /// Gamepad selection keeps only a snap target that is still valid. Mouse selection survives a
    /// miss until dashTargetBuffer passes.
    /// </summary>
    void CheckWeakPosition()
    {
        // Gamepad 입력을 사용하면 적 레이어에 따라 가장 가까운 대상을 찾아 포인터링
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            if (!CheckWeakPointEntityByGamePad())
            {
                NowSelectedEntity = null;
            }
        }
        else
        {
            if (!CheckWeakPointEntityByAim() && dashTargetBuffer < Time.time)
            {
                NowSelectedEntity = null;
            }
        }

        // When the selection changes or becomes null, the previous target loses its mark and its
        // Selected flag.
        if (beforeSelectedEntity != null && beforeSelectedEntity != NowSelectedEntity)
        {
            WeakMarkObject.SetActivate(false);
            shurikenAimPointer.gameObject.SetActive(false);
            beforeSelectedEntity.Selected = false;
        }

        beforeSelectedEntity = NowSelectedEntity;

        // The mark follows the target's collision center every frame. The mouse aim line is shown
        // only for non-gamepad devices.
        if (NowSelectedEntity != null)
        {
            WeakMarkObject.SetActivate(true);

            if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType != InputDeviceType.Gamepad)
            {
                shurikenAimPointer.gameObject.SetActive(true);
            }
            
            WeakMarkObject.transform.position = NowSelectedEntity.GetCollision<RaycastCollision2D>().GetCenter();
            NowSelectedEntity.Selected = true;
        }
    }

    /// <summary>
    /// Draws the mouse aim line from the player's center toward the selected enemy, using the
    /// enemy's collider center when GameManager knows it as an enemy. For an origin at (0,0) and a
    /// target at (3,4), the distance is 5, the rotation about 53.1°, and the two points are (0,0,0)
    /// and (5,0,0).
    /// </summary>
    void CalculateKeyboardAimLine()
    {
        if (NowSelectedEntity == null)
            return;

        Vector3 origin = GetColliderCenter();
        Vector3 target = NowSelectedEntity.transform.position;

        var targetEnemy = Singleton<GameManager>.Instance.GetEnemy(NowSelectedEntity.transform);
        if (targetEnemy != null)
        {
            target = targetEnemy.GetColliderCenter();
        }

        // 거리 계산
        float distance = Vector3.Distance(origin, target);

        // 회전각 계산
        Vector3 dir = (target - origin).normalized;
        float angleDeg = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        shurikenAimPointer.transform.position = origin;
        shurikenAimPointer.transform.rotation = Quaternion.Euler(0f, 0f, angleDeg);

        shurikenAimPointer.SetPosition(0, Vector3.zero);
        shurikenAimPointer.SetPosition(1, Vector3.right * distance);
    }

    /// <summary>
    /// The snap target is kept only when it lies in a weak range touched this frame and a linecast
    /// to it with the IgnorePlatform mask hits nothing.
    /// </summary>
    bool CheckWeakPointEntityByGamePad()
    {
        if (gamePadSnapTarget != null
            && weakRangeDictionary.ContainsKey(gamePadSnapTarget.transform)
            && Physics2D.LinecastNonAlloc(GetColliderCenter(), gamePadSnapTarget.transform.position, _raycastBuffer, LayerMask.GetCollisionLayerMask.IgnorePlatform) == 0)
        {
            NowSelectedEntity = gamePadSnapTarget;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Searches enemies and bosses within WeakPointSize of the mouse's world position. The first
    /// that is in weak range and in line of sight is selected.
    /// </summary>
    bool CheckWeakPointEntityByAim()
    {
        var count = Physics2D.OverlapCircleNonAlloc(inputController.WorldScreenMousePosition(), combatProfile.WeakPointSize, _colliderBuffer, LayerMask.GetLayerMasks.Enemy | LayerMask.GetLayerMasks.Boss);

        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                if (weakRangeDictionary.ContainsKey(_colliderBuffer[i].transform) && Physics2D.LinecastNonAlloc(GetColliderCenter(), _colliderBuffer[i].transform.position, _raycastBuffer, LayerMask.GetCollisionLayerMask.IgnorePlatform) == 0)
                {
                    NowSelectedEntity = Singleton<GameManager>.Instance.GetEntity<CharacterInGameEntity>(_colliderBuffer[i].transform);
                    // Keeps the selection for DashTargetBufferFrame fixed steps: 5 frames at 0.02
                    // s hold it for 0.1 s after the cursor leaves.
                    dashTargetBuffer = Time.time + combatProfile.DashTargetBufferFrame * Time.fixedDeltaTime;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A ceiling hang is dropped and a wall hang becomes a climb jump. Either way, a grounded or
    /// coyote-time jump is checked afterwards on its own.
    /// </summary>
    private void OnJumpUp()
    {
        if (Collision2D.CollisionInfo.climbingCeil)
        {
            velocity.y = 0;
            Collision2D.ResetClimb();
        }
        else if (Collision2D.CollisionInfo.climbingWall)
        {
            Collision2D.ClimbJump(out wallClimbJumpVelocity);
            velocity = wallClimbJumpVelocity;

            LateChangeState(PlayerStateType.Jump);
        }

        // Coyote time lets a ground jump start shortly after the player has walked off a ledge.
        if (Collision2D.CollisionInfo.below || Collision2D.CoyoteTime > 0)
        {
            velocity.y = maxJumpVelocity;
            Collision2D.Jump();

            LateChangeState(PlayerStateType.Jump);
        }
        // Set even when no jump started, so gravity is reduced until the button is released.
        isJumpHolding = true;
    }

    /// <summary>
    /// Only airborne, living players with an air jump left jump again; with maxJumpVelocity 20 and
    /// airJumpScale 0.8 the launch is 16. Balloon gravity is cleared, and true tells the caller to
    /// enter AirJump.
    /// </summary>
    private bool OnAirJumpUp()
    {
        if (!Collision2D.CollisionInfo.below && Collision2D.CanAirJump)
        {
            if (!CheckStateFlag(PlayerStateFlags.Dead))
            {
                velocity.y = maxJumpVelocity * PhysicsProfile.airJumpScale;
                Collision2D.AirJump();
                ResetGravity();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Releasing jump caps upward speed at minJumpVelocity, so with the Start example a release at
    /// 20 drops it to 10. Falling speed is left alone.
    /// </summary>
    private void OnJumpDown()
    {
        isJumpHolding = false;
        if (velocity.y > minJumpVelocity)
        {
            velocity.y = minJumpVelocity;
        }
    }

    public void OnShurikenBalloonUp()
    {
        canShurikenBalloonUp = true;
    }

    /// <summary>
    /// Computes x speed along an easing curve and applies gravity. HandleClimb runs last so that
    /// wall and ceiling rules override both.
    /// </summary>
    void CalculatedMovement()
    {
        var targetVelocityValueX = 0f;

        TargetVelocityX = InputDir.x * (PhysicsProfile.moveSpeed + Entity.BuffInfo.MoveSpeed);

        // With no input, or while sitting, curveTime winds down from the facing-direction run
        // speed toward 0. With stopTime 0.1 and a 0.016 s frame it drops 0.16 per frame, about 7
        // frames from 1 to 0. A stop time of 0 stops at once.
        if (InputDir.x == 0 || Collision2D.CollisionType == PlayerCollisionType.Sit)
        {
            var stopTime = Collision2D.CollisionInfo.below ? PhysicsProfile.accelerationTimeGrounded : PhysicsProfile.accelerationTimeAirborne;

            if (curveTime > 0)
            {
                if (stopTime > 0)
                {
                    curveTime -= (Time.deltaTime * TimeScale) / stopTime;
                    targetVelocityValueX = GetFaceDirection() * PhysicsProfile.moveSpeed;
                }
                else
                {
                    curveTime = 0;
                }
            }
            TargetVelocityX = 0f;
        }
        else
        {
            // With input, curveTime climbs toward 1 at the same rate, and the target speed is the
            // input times run speed plus any buff speed. An acceleration time of 0 jumps straight
            // to 1.
            var moveTime = Collision2D.CollisionInfo.below ? PhysicsProfile.accelerationTimeGrounded : PhysicsProfile.accelerationTimeAirborne;

            if (moveTime > 0)
            {
                curveTime += (Time.deltaTime * TimeScale) / moveTime;
            }
            else
            {
                curveTime = 1f;
            }
        }

        curveTime = Mathf.Clamp01(curveTime);
        // The curve is chosen by InputDir.x alone, so sitting with a direction held still uses the
        // acceleration curve.
        var curve = InputDir.x == 0 ? PhysicsProfile.deAccelerationCurve : PhysicsProfile.accelerationCurve;
        velocity.x = VelvaBex.RunTime.Physics.EvaluateVelocityXWithCurve(targetVelocityValueX, TargetVelocityX, curveTime, curve);

        // Balloon gravity is stored as a positive number and subtracted; it is not limited by the
        // fall cap.
        if (ShurikenBalloonGravity != 0)
        {
            velocity.y -= ShurikenBalloonGravity * Time.deltaTime * TimeScale;
        }
        else
        {
            if (isJumpHolding)
            {
                velocity.y += gravity * Time.deltaTime * TimeScale * PhysicsProfile.decreaseJumpHoldingScale;
            }
            else
            {
                velocity.y += gravity * Time.deltaTime * TimeScale;
            }
            // MaxFallSpeed is a negative floor: with -25, no fall speed faster than 25 down
            // survives this step.
            velocity.y = Mathf.Max(PhysicsProfile.MaxFallSpeed, velocity.y);
        }
        HandleClimb();
    }

    private void HandleClimb()
    {
        // During a corner or climb jump, x speed is locked to the jump's own velocity.
        if (Collision2D.CollisionType == PlayerCollisionType.UpCornerJump
        || Collision2D.CollisionType == PlayerCollisionType.ClimbJump)
        {
            velocity.x = wallClimbJumpVelocity.x;
        }

        if (Collision2D.CollisionInfo.climbingCeil)
        {
            // A ceiling hold freezes the player; once holding is no longer allowed, the ceiling is
            // let go.
            if (Collision2D.CanWallHold)
            {
                velocity = Vector3.zero;
            }
            else
            {
                Collision2D.ResetClimbCeil();
            }
        }
        else if (Collision2D.CollisionInfo.climbingWall)
        {
            // A wall hold climbs at WallUpSpeed or descends at WallDownSpeed by the sign of the
            // stick, or stays still. Without a hold the player slides, no faster than
            // maxWallSlidingSpeed.
            if (Collision2D.CanWallHold)
            {
                if (InputDir.y != 0)
                {
                    var inputDirY = Mathf.Sign(InputDir.y);
                    velocity.y = inputDirY > 0 ? PhysicsProfile.WallUpSpeed : -PhysicsProfile.WallDownSpeed;
                }
                else
                {
                    velocity.y = 0;
                }
            }
            else
            {
                if (velocity.y < -PhysicsProfile.maxWallSlidingSpeed)
                {
                    velocity.y = -PhysicsProfile.maxWallSlidingSpeed;
                }
            }
            // Clinging to a wall zeroes horizontal speed and easing, so leaving the wall
            // accelerates from rest.
            curveTime = 0;
            velocity.x = 0;
        }

        if (Collision2D.CollisionInfo.climbingCeil || Collision2D.CollisionInfo.climbingWall)
        {
            ResetGravity();
        }
    }

    private void CheckFlip()
    {
        var scale = GFX.transform.localScale;

        // Keeps the scale's size and sets only its sign: a scale of 1.5 facing -1 becomes -1.5.
        scale.x = Mathf.Abs(scale.x) * Collision2D.CollisionInfo.faceDir;
        GFX.transform.localScale = scale;
    }

    private void ResetGravity()
    {
        ShurikenBalloonGravity = 0f;
    }

    private void OnLand(ref CollisionInfo collisionInfo)
    {
        // Landing is ignored during curve moves and while sitting. Otherwise vertical speed stops,
        // air attack is allowed again and balloon gravity ends.
        if (!CheckPhysicsFlag(PlayerPhysicsFlags.DirectionMove) && !CheckStateFlag(PlayerStateFlags.Sit))
        {
            velocity.y = 0;
            CanAirAttack = true;
            ResetGravity();
            Collision2D.Land();
        }
    }
    private void OnAbove(ref CollisionInfo collisionInfo)
    {
        // Only upward movement reacts to a ceiling, and not during all-ignore states or while on a
        // wall.
        if (velocity.y <= 0 || (CheckStateFlag(PlayerStateFlags.AllIgnore)) || Collision2D.CollisionInfo.climbingWall)
            return;

        // A zero result stops the rise at the ceiling. Otherwise the player is lifted by the rise
        // the collision cut off: at velocity 20 over 0.02 s the intended rise is 0.4, and with 0.1
        // allowed the player moves 0.3 up, bringing moveAmount.y to 0.4.
        if (Collision2D.AdjustCornerOffsetOnJump() == Vector3.zero)
        {
            collisionInfo.moveAmount.y = 0;
            velocity.y = 0;
            ResetGravity();
        }
        else
        {
            var height = ((velocity.y * Time.deltaTime * TimeScale) - collisionInfo.moveAmount.y);
            Collision2D.Teleport(Collision2D.GetCenter() + (Vector3.up * height));
            collisionInfo.moveAmount.y += height;
        }    
    }

    /// <summary>
    /// Being stuck inside geometry kills a living player.
    /// </summary>
    private void OnStuck()
    {
        if(!Entity.IsDead)
        {
            Entity.Kill();
        }
    }

    private void OnWallHit(ref CollisionInfo collisionInfo)
    {
        // Climb and corner jumps, rising movement, jump attacks and all-ignore states never grab
        // walls.
        if (Collision2D.CollisionType == PlayerCollisionType.UpCornerJump
            || Collision2D.CollisionType == PlayerCollisionType.ClimbJump
            || velocity.y >= 0f
            || CheckStateFlag(PlayerStateFlags.JumpAttack)
            || CheckStateFlag(PlayerStateFlags.AllIgnore))
            return;

        if (Collision2D.CollisionType != PlayerCollisionType.Dash)
        {
            // A wall hit at a top corner starts a climb. With ClimbConditionFlag set, the stick
            // must push into the wall, which means InputX must equal the facing. A hit low on the
            // wall only ends a climb.
            if (collisionInfo.topRight || collisionInfo.topLeft)
            {
                if(Collision2D.ClimbConditionFlag)
                {
                    if(inputController.InputX != collisionInfo.faceDir)
                    {
                        return;
                    }
                }

                if (!Collision2D.CheckWallClimb())
                    return;

                CanAirAttack = true;
                Collision2D.ClimbWall();
            }
            else
            {
                Collision2D.ResetClimb();
            }
        }
        else
        {
            if (Collision2D.CollisionType == PlayerCollisionType.Dash)
            {
                if (collisionInfo.bottomRight || collisionInfo.bottomLeft)
                {
                    // A dash that hits a low step climbs it, and both curve end points rise by
                    // maxStepHeight so the rest of the dash runs at the new height.
                    if (Collision2D.TryClimbStep(collisionInfo.moveAmount))
                    {
                        dashStartPos += Vector3.up * Collision2D.maxStepHeight;
                        DashTargetPos += Vector3.up * Collision2D.maxStepHeight;
                    }
                }
            }
        }
    }

    private void OnWallOff(ref CollisionInfo collisionInfo)
    {
        if (collisionInfo.climbingWall)
        {
            Collision2D.ResetClimb();
        }
    }

    /// <summary>
    /// Records a ground position behind the point of falling: the center minus twice the last two
    /// frames' x movement. Moves of 0.1 and 0.12 place it 0.44 back. PlayerRePosition later
    /// teleports there, and coyote time starts.
    /// </summary>
    private void OnFirstFall(ref CollisionInfo collisionInfo)
    {
        collisionInfo.GroundPosition = Collision2D.GetCenter() - ((Collision2D.BeforeCollisionInfo.moveAmount.x + collisionInfo.moveAmount.x) * 2 * Vector3.right);
        Collision2D.Coyote();
    }

    private void OnFirstAir(ref CollisionInfo collisionInfo)
    {
        collisionInfo.GroundPosition = Collision2D.GetCenter() - ((Collision2D.BeforeCollisionInfo.moveAmount.x + collisionInfo.moveAmount.x) * 2 * Vector3.right);
    }

    /// <summary>
    /// Triggers once per corner jump. The profile's jump velocity is mirrored by facing, and on a
    /// moving platform 70% of the platform's per-frame move is added as a speed: 0.05 in 0.02 s
    /// gives 0.05 × 0.7 / 0.02 = 1.75. This frame's movement is replaced by the result.
    /// </summary>
    private void OnUpSideCorner(ref CollisionInfo collisionInfo)
    {
        if (Collision2D.CollisionType != PlayerCollisionType.UpCornerJump)
        {
            Collision2D.UpCornerJump();

            wallClimbJumpVelocity = PhysicsProfile.WallClimbUpJump;
            wallClimbJumpVelocity.x *= collisionInfo.faceDir;
            
            wallClimbJumpVelocity = VelvaBex.RunTime.Vector.Add(wallClimbJumpVelocity, Collision2D.BeforeCollisionInfo.movingPlatform == true ?
                Collision2D.CollisionInfo.movePlatformAmount * 0.7f * (1f / (Time.deltaTime * TimeScale)) : Vector2.zero);

            collisionInfo.moveAmount = wallClimbJumpVelocity * Time.deltaTime * TimeScale;
        }
    }

    /// <summary>
    /// Uses Time.deltaTime without the local TimeScale. It is called only from LateUpdate's moving
    /// paths, so the cooldown pauses while local time is 0 or the player hangs from a ceiling.
    /// </summary>
    private void UpdateStateVariables()
    {
        if (ThrowShurikenCoolTime > 0.0f)
        {
            ThrowShurikenCoolTime -= Time.deltaTime;
        }
        else
        {
            ThrowShurikenCoolTime = 0.0f;
        }
    }

    /// <summary>
    /// Collision facing changes first so CheckFlip can read it.
    /// </summary>
    public void Flip(float dirX)
    {
        Collision2D.Flip(dirX);
        CheckFlip();
    }

    public int GetFaceDirection()
    {
        return Collision2D.CollisionInfo.faceDir;
    }

    /// <summary>
    /// A ratio r of remaining buff time gives the trail the color (1, r, r). At r = 1 it is white
    /// and at r = 0.25 it is (1, 0.25, 0.25).
    /// </summary>
    private void ControlWindBuffGfx()
    {
        if (Entity.BuffInfo.BuffDurationRatio == 0)
            return;

        var _minVolumnRatio = 1f;
        _minVolumnRatio -= Entity.BuffInfo.BuffDurationRatio;

        var mainModule = MoveSpeedBuffTrailEffect.main;
        mainModule.startColor = new Color(1f, (1f - _minVolumnRatio), (1f - _minVolumnRatio));

        // Run dust is made only while running with a speed buff level above 0.
        if (Entity.BuffInfo.MoveSpeedLevel > 0)
        {
            if(CurrentStateType == PlayerStateType.Run)
            {
                Singleton<GameManager>.Instance.ObjectPoolingManager.PlayerRunTimeEffectManager.MakeRunDustEffect(Animator, transform, new List<int>() { 0, 15, 35});
            }
        }
    }

    /// <summary>
    /// An earlier outline tween is killed first. Only a buff level that did not drop shows the
    /// acceleration effect and fades this renderer's outline alpha from 1 to 0.
    /// </summary>
    public void StaminaChangeEffectRoutine()
    {
        DOTween.Kill("outlineAlphaTween", false);

        if (Entity.BuffInfo.MoveSpeedLevel >= Entity.PreviousBuffInfo.MoveSpeedLevel)
        {
            GameObject effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_Accel").gameObject;
            effect.transform.position = transform.position;
            effect.transform.SetParent(transform);

            DOVirtual.Float(1, 0, combatProfile.WindBuffBlinkDuration, (float value) =>
            {
                playerSpriteRenderer.material.SetFloat("_InnerOutlineAlpha", value);
            }).SetId("outlineAlphaTween");
        }
    }

    /// <summary>
    /// The targetVelocity is the whole displacement divided by DashTime. x eases from that to 0
    /// along the curve, and y stays constant plus gravity times elapsed dash time. For a
    /// displacement of (4,2), DashTime 0.5, gravity -50 and 0.2 s elapsed, the velocity is (8 × (1
    /// − t), 4 − 10 = −6).
    /// </summary>
    private void CalculateDashPositionWithGravity()
    {
        // This increment matters only if the move ends this frame, since ResetDashMovement reads
        // velocity.y and a completed step overwrites velocity.
        velocity.y += gravity * Time.deltaTime * TimeScale;

        Vector3 targetVelocity = (DashTargetPos - dashStartPos) / Collision2D.DashTime;
        var t = dashMoveCurve.Evaluate(Collision2D.DashRadio);

        float xVelocity = Mathf.Lerp(targetVelocity.x, 0, t);
        float yVelocity = targetVelocity.y;

        var gravityAmount = gravity * Collision2D.DashingTime;

        if (Collision2D.DashRadio >= 1)
        {
            ResetDashMovement();
            return;
        }

        // Steering adds 80% of run speed in the stick direction, except during Attack and Airing.
        var inputControlValue = Mathf.Abs(InputDir.x) > 0.1f ? InputDir.x * PhysicsProfile.moveSpeed * extraDashXMultiplier : 0;

        if (Collision2D.CollisionType == PlayerCollisionType.Attack
            ||
            Collision2D.CollisionType == PlayerCollisionType.Airing)
        {
            inputControlValue = 0;
        }

        yVelocity += gravityAmount;
        xVelocity += inputControlValue;

        Vector3 adjustedVelocity = new Vector3(xVelocity, yVelocity, 0);
        Vector3 moveAmount = adjustedVelocity * Time.deltaTime * TimeScale;

        // A strong attack that would enter a wall or the ground keeps its vertical motion and
        // drops the horizontal.
        if (CurrentStateType == PlayerStateType.StrongAttack && Collision2D.CheckWallandGround(moveAmount.normalized, moveAmount.magnitude))
        {
            moveAmount.x = 0;
        }

        Collision2D.Move(moveAmount);
        velocity = adjustedVelocity;
    }

    /// <summary>
    /// The final step of a curve move: x from the stick at 80% run speed, y from the current
    /// velocity. The dash then ends in the collision component.
    /// </summary>
    private void ResetDashMovement()
    {
        float xMoveAmount = InputDir.x * PhysicsProfile.moveSpeed * extraDashXMultiplier * Time.deltaTime * TimeScale;
        Vector3 moveAmount = new Vector3(xMoveAmount, velocity.y * Time.deltaTime * TimeScale, 0);

        Collision2D.Move(moveAmount);

        Collision2D.ResetDash();
    }

    float extraDashXMultiplier = 0.8f;

    private void CalculateDashPosition()
    {
        // At the end, a held direction sets curveTime to 1 so running continues at full speed;
        // without one, easing starts from 0.
        if (Collision2D.DashRadio >= 1f)
        {
            curveTime = InputDir.x != 0 ? 1 : 0;
            Collision2D.ResetDash();
            return;
        }

        var t = dashMoveCurve.Evaluate(Collision2D.DashRadio);
        // The step is where the curve says the player should be, minus where the collider is now.
        Vector3 moveAmount = Vector3.Lerp(dashStartPos, DashTargetPos, t) - Collision2D.GetCenter();

        if (InputDir.x != 0)
        {
            var xDirSign = Mathf.Sign(moveAmount.x);
            // Only an InputDir.x of exactly 1 or -1 matches the sign. A curve step slower than run
            // speed in the held direction is raised to run speed (10 × 0.02 = 0.2 per frame), and
            // the end point moves by the same amount.
            if (xDirSign == InputDir.x)
            {
                var positiveAmount = Mathf.Abs(moveAmount.x);
                var moveSpeed = PhysicsProfile.moveSpeed * Time.deltaTime * TimeScale;
                if (positiveAmount < moveSpeed)
                {
                    moveAmount.x = moveSpeed * xDirSign;
                    DashTargetPos += Vector3.right * moveSpeed * xDirSign;
                }
            }
        }

        velocity = Collision2D.Move(moveAmount);

        // Outside dash attacks the player is pulled onto the ground by up to one step height, and
        // both end points shift with it.
        if (!CheckStateFlag(PlayerStateFlags.DashAttack))
        {
            var dashStepAmount = Collision2D.StickToGround(Collision2D.maxStepHeight);
            dashStartPos += dashStepAmount;
            DashTargetPos += dashStepAmount;
        }

        if (CheckStateFlag(PlayerStateFlags.Attack))
        {
            // An attack move ending within 0.06 of a wall backs off four skin widths, unless the
            // player has a parent.
            if (Collision2D.GetWallPoint(moveAmount, 0.06f) != null && !transform.parent)
            {
                transform.Translate(-moveAmount.normalized * (Collision2D.SkinWidth * 4), Space.World);
            }
        }
    }

    /// <summary>
    /// Knockback, attack moves and dash attacks all start here. Physics is reset before
    /// Collision2D.Dash so the reset cannot cancel the new move, and velocity is zeroed afterwards.
    /// </summary>
    public void SetCurveMovement(Vector3 startPos, Vector3 targetPos, AnimationCurve curve, float duration)
    {
        PhysicsReset();

        DashTargetPos = targetPos;
        dashMoveCurve = curve;

        dashStartPos = startPos;

        Collision2D.Dash(duration);

        ResetVelocityX();
    }

    public void AttackMovement(PlayerMovementInfo movementInfo, bool isJumpAttack = false, bool isFaceDir = false, float checkDistance = 2f)
    {
        // Gamepads always move along the facing. Otherwise isFaceDir uses GetDirectionInput, for
        // example the mouse side.
        var xDir = isFaceDir ? GetDirectionInput() : GetFaceDirection();

        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            xDir = GetFaceDirection();
        }

        var xDirVector = Vector3.right * xDir;
        // Jump attacks keep their facing; ground attacks turn to the move direction.
        if (!isJumpAttack)
        {
            Flip(xDirVector.x);
        }

        Vector3 movePos = GetColliderCenter() + (xDirVector * movementInfo.Distance);

        SetCurveMovement(GetColliderCenter(), movePos, movementInfo.Curve, movementInfo.Time);
        // Set after SetCurveMovement so the collision type is Attack for the move.
        Collision2D.Attack();
    }

    public void Airing(float airDistance)
    {
        // The value is written straight into velocity.y.
        velocity.y = airDistance;
        Collision2D.Airing();
    }

    public Vector3 DashAttack(EnemyCollision collision, PlayerMovementInfo movementInfo)
    {
        var movePosition = collision.GetCenter();

        // The end point is lowered by half the height difference, so an enemy 3 tall and a player
        // 2 tall put the player 0.5 below the enemy's center.
        var distanceY = Mathf.Abs(collision.ColliderSize.y - Collision2D.ColliderSize.y);
        movePosition.y -= distanceY * 0.5f;

        SetCurveMovement(GetColliderCenter(), movePosition, PhysicsProfile.dashPhysicsCurve, movementInfo.Time);
        Collision2D.DashAttack();

        // The offset is applied after the curve is set, so the returned position can differ from
        // the curve's end point.
        collision.CheckShurikenOffsetPosition(Collision2D, combatProfile.WeakPointAttackInfo.AttackMovementInfo.Distance, ref movePosition);

        return movePosition;
    }

    private void ResetVelocityX()
    {
        // Clears the whole velocity, not only x.
        velocity = Vector3.zero;
        TargetVelocityX = 0;
        curveTime = 0;
    }

    public void PhysicsReset()
    {
        Collision2D.Reset();
        ResetVelocityX();
    }

    public IEnumerator PlayerRePosition()
    {
        // Vertical speed is kept only as a fall slowed to a fifth, so -30 becomes -6 and any rise
        // becomes 0. Gravity is off while the screen fades out.
        velocity.y = Mathf.Min(0f, velocity.y * 0.2f);
        gravity = 0f;

        yield return Singleton<GameManager>.Instance.SceneTranslationManager.SceneTranslationUI.SetTranslation(true).WaitForCompletion();

        inputController.SetInputable(false);
        OnTeleport(Collision2D.CollisionInfo.GroundPosition);
        // The same formula as Start, restoring gravity after the teleport.
        gravity = -(2 * PhysicsProfile.maxJumpHeight) / Mathf.Pow(PhysicsProfile.timeToJumpApex, 2);

        yield return Singleton<GameManager>.Instance.SceneTranslationManager.SceneTranslationUI.SetTranslation(false).WaitForCompletion();

        inputController.SetInputable(true);
    }

    public void ShurikenTeleport()
    {
        // Uses the shuriken that has traveled farthest; with none out, nothing happens.
        var shuriken = ThrowingShurikens.OrderByDescending(s => s.CurrentDistance).FirstOrDefault();

        if (shuriken == null)
            return;

        var entity = shuriken.StuckInGameEntity;
        var prePos = GetColliderCenter();

        // A free shuriken costs the default stamina. A stuck one teleports to the point its
        // ShurikenComponent reports and costs the enemy's or boss's stamina; entities of other
        // kinds cost nothing.
        if (entity == null)
        {
            OnTeleport(shuriken.transform.position);
            PlayerRunTimeData.AddStamina(-combatProfile.StaminaDefaultCost);
        }
        else
        {
            var shurikenInfo = shuriken.StuckInGameEntity.GetEntityComponent<ShurikenComponent>().GetShurikenInfo();

            ResetGravity();
            OnTeleport(shurikenInfo.teleportPos, shurikenInfo.isEntityHit);

            #region 적 참조 체력 반환
            if (entity is EnemyInGameEntity && !(entity is BossInGameEntity))
            {
                var enemyEntity = entity as EnemyInGameEntity;

                PlayerRunTimeData.AddStamina(-enemyEntity.staminaComponent.StaminaCost);
            }
            #endregion
            #region 보스 참조 체력 반환
            if (entity is BossInGameEntity)
            {
                var bossEntity = entity as BossInGameEntity;

                PlayerRunTimeData.AddStamina(-bossEntity.staminaComponent.StaminaCost);
            }
            #endregion

            Collision2D.ResetGroundPosition();
            inputController.PlayGamePadMotor(combatProfile.ShurikenDashHapticInfo);

            // Hitting an enemy this way freezes time for the air or ground frame count, depending
            // on whether the player is grounded.
            if (entity is EnemyInGameEntity)
            {
                int stopFrame;

                stopFrame = Collision2D.CollisionInfo.below == false ? combatProfile.AirShurikenDashFrameStopAmount : combatProfile.GroundShurikenDashFrameStopAmount;

                StartFrameStop(stopFrame);
            }
        }

        Singleton<GameManager>.Instance.ObjectPoolingManager.PlayerRunTimeEffectManager.CreateRange(prePos, GetColliderCenter());

        var _faceDir = Mathf.Sign(GetColliderCenter().x - prePos.x);
        // Interactive walls crossed on the way take ShurikenDash damage in the direction of
        // travel, except the entity the shuriken was stuck in.
        var hitRayStrong = Physics2D.LinecastAll(prePos, GetColliderCenter(), LayerMask.GetLayerMasks.InteractiveWall);

        foreach (var hit in hitRayStrong)
        {
            if (entity != null && hit.transform == entity.transform)
                continue;

            ObjectInteract(hit.transform, AttackType.ShurikenDash, _faceDir, 10);
        }

        // Triggers crossed on the Default layer are told a shuriken passed through them.
        var hitRayStrongTrigger = Physics2D.LinecastAll(prePos, GetColliderCenter(), LayerMask.GetLayerMasks.Default);
        foreach (var hit in hitRayStrongTrigger)
        {
            if (hit.transform.TryGetComponent(out Trigger trigger))
            {
                trigger.InteractiveShuriken(Collision2D.Collider);
            }
        }

        shuriken.TryDestroyShuriken();
    }

    public void OnTeleport(Vector3 targetPosition, bool isStuck = false)
    {
        velocity = Vector3.zero;
        TargetVelocityX = 0;
        curveTime = 0;

        // The teleport normally uses the IgnorePlatform mask; a teleport into a stuck shuriken
        // uses the Default mask.
        var layerMask = LayerMask.GetCollisionLayerMask.IgnorePlatform;

        if(isStuck)
        {
            layerMask = LayerMask.GetCollisionLayerMask.Default;
        }

        Collision2D.Teleport(targetPosition, layerMask, isStuck);
        CheckFlip();

        // A pending balloon-up turns the teleport into an upward launch under balloon gravity,
        // entering AirJump.
        if (canShurikenBalloonUp)
        {
            velocity.x = 0;
            velocity.y = PhysicsProfile.ShurikenBalloonUpSpeed;
            ShurikenBalloonGravity = PhysicsProfile.ShurikenBalloonGravity;

            canShurikenBalloonUp = false;
            isJumpHolding = false;
            Collision2D.Jump();
            LateChangeState(PlayerStateType.AirJump);
        }
    }

    public void OnTeleport(Vector3 targetPosition)
    {
        OnTeleport(targetPosition, false);
    }

    public IEnumerator ChromaticAberration(int weakPoint)
    {
        ChromaticAberration chromatic;

        Singleton<GameManager>.Instance.GlobalVolume.profile.TryGet(out chromatic);
        var timer = 0f;
        // Holds the intensity for the duration listed at the weakPoint index and resets it to 0
        // after.
        while (timer < combatProfile.AttackProfile.AttackInfo.ChromaticAberrationTime[weakPoint])
        {
            chromatic.intensity.Override(combatProfile.AttackProfile.AttackInfo.ChromaticAberrationIntensity[weakPoint]);
            timer += Time.deltaTime;
            yield return MyWaitForUpdate.Get();
        }
        chromatic.intensity.Override(0f);
    }

    #region Mouse & GamePad
    /// <summary>
    /// Enemy the gamepad aim is locked onto; CheckSnapAssist releases it.
    /// </summary>
    private CharacterInGameEntity gamePadSnapTarget;
    /// <summary>
    /// Point on a tagged platform the aim bends toward when there is no snap target.
    /// </summary>
    private Vector2? gamePadPlatformTargetPoint = null;
    private Vector2 _lastAimDirection;
    private RaycastHit2D[] _lastPlatformHits;
    private int _lastPlatformHitCount;

    /// <summary>
    /// Time until which the gamepad aim line is shown and new targets may be acquired. The right
    /// stick and a snap release both extend it.
    /// </summary>
    private float gamePadAimActivateBuffer;
    public void ResetGamePadSnapTarget()
    {
        gamePadSnapTarget = null;
        gamePadPlatformTargetPoint = null;
        ShurikenAimHolder.gameObject.SetActive(false);
    }

    #region Gampad Variables

    [FoldoutGroup("에임보정(패드)", "")][SerializeField] LineRenderer gamdPadAimLineRenderer;
    [FoldoutGroup("에임보정(패드)", "")][SerializeField] GameObject ShurikenAimHolder;
    [FoldoutGroup("에임보정(패드)", "")][SerializeField] SpriteRenderer gamePadAimPointer;
    [FoldoutGroup("에임보정(패드)", "")][SerializeField] LineRenderer shurikenAimPointer;
    #endregion

    /// <summary>
    /// Acquires a snap target, or failing that a platform target, only while the aim window is
    /// open; a held target is rechecked each frame. When neither holds, the aim holder is hidden.
    /// </summary>
    void GamePadRigthStickAimSettings()
    {
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            Vector2 direction = inputController.RightStickDirection;
            CheckAiringInGamePad();

            if (inputController.IsRightStickPressed || gamePadSnapTarget == null)
            {
                // A released stick aims straight ahead along the facing.
                if (!inputController.IsRightStickPressed) ResetRightStickDirection(ref direction);

                if (gamePadAimActivateBuffer > Time.time)
                {
                    gamePadSnapTarget = AcquireSnapTarget(direction);
                    if (gamePadSnapTarget != null)
                    {
                        CheckSnapAssist(direction);
                    }
                    else
                    {
                        CheckPlatformAssist(ref direction);
                    }
                }
            }
            else if (gamePadSnapTarget != null)
            {
                CheckSnapAssist(direction);
            }

            if (gamePadAimActivateBuffer > Time.time || gamePadSnapTarget != null)
            {
                DrawAimLineForGamepad();
                return;
            }

            ShurikenAimHolder.gameObject.SetActive(false);
        }
        else
        {
            ResetGamePadSnapTarget();
        }
    }

    void CheckAiringInGamePad()
    {
        // While the stick is held in the air and not clinging, time slows to 0.3, and it returns
        // to 1 otherwise. Nothing changes during MultiThrow or while local time is frozen, so a
        // frame stop is not overridden.
        if (CurrentStateType != PlayerStateType.MultiThrow && TimeScale != 0)
        {
            if (!inputController.IsRightStickPressed)
            {
                Singleton<GameManager>.Instance.TimeManager.SetTimeScale(1f);
                return;
            }

            if (CheckPhysicsFlag(PlayerPhysicsFlags.Air))
            {
                var collisionInfo = Collision2D.CollisionInfo;
                if (collisionInfo.climbingWall == false
                    && collisionInfo.climbingCeil == false)
                {
                    Singleton<GameManager>.Instance.TimeManager.SetTimeScale(0.3f);
                    return;
                }
            }
            Singleton<GameManager>.Instance.TimeManager.SetTimeScale(1f);
        }
    }

    void ResetRightStickDirection(ref Vector2 direction)
    {
        ShurikenAimHolder.gameObject.SetActive(true);
        ShurikenAimHolder.transform.rotation = Quaternion.Euler(0f, 0f, Collision2D.CollisionInfo.faceDir == 1 ? 0f : 180f);
        direction = Vector2.right * Collision2D.CollisionInfo.faceDir;
    }

    /// <summary>
    /// 상하 방향에 플랫폼이 있는지 체크 후 있다면 스냅 처리
    /// </summary>
    /// <param name="direction"></param>
    void CheckPlatformAssist(ref Vector2 direction)
    {
        if (gamePadSnapTarget != null)
        {
            gamePadPlatformTargetPoint = null;
            return;
        }

        var origin = (Vector2)GetColliderCenter();

        var targetPoint = AcquirePlatformTargetPoint(direction);

        // If a straight ray along the aim already hits the same platform, the raw aim is kept.
        if (targetPoint != null)
        {
            var hitCount = Physics2D.RaycastNonAlloc(origin, direction, _raycastBuffer, combatProfile.gamePadPlatformAssistDistance, LayerMask.GetLayerMasks.Ground);
            gamePadPlatformTargetPoint = targetPoint.Value.Item1;

            for (int i = 0; i < hitCount; i++)
            {
                var hit = _raycastBuffer[i];

                if (hit.collider == targetPoint.Value.Item2)
                {
                    var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    ShurikenAimHolder.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                    return;
                }
            }

            var dir = gamePadPlatformTargetPoint.Value - origin;
            var targetAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            // 회전 방향 보간
            var newAngle = Mathf.LerpAngle(ShurikenAimHolder.transform.eulerAngles.z, targetAngle, Time.deltaTime * combatProfile.gamePadPlatformAssistSpeed);
            ShurikenAimHolder.transform.rotation = Quaternion.Euler(0f, 0f, newAngle);
        }
        else
        {
            gamePadPlatformTargetPoint = null;

            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            ShurikenAimHolder.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }

    (Vector2, Collider2D)? AcquirePlatformTargetPoint(Vector2 aimDir)
    {
        _lastAimDirection = aimDir.normalized;

        Vector2 origin = GetColliderCenter() + (Vector3)aimDir.normalized * combatProfile.gamePadPlatformAssistRadius * 2f;
        Vector2 boxSize = new Vector2(combatProfile.gamePadPlatformAssistRadius * 2f, combatProfile.gamePadPlatformAssistRadius * 2f);
        float angleDegrees = Mathf.Atan2(aimDir.y, aimDir.x) * Mathf.Rad2Deg;

        int platformHitCount = Physics2D.BoxCastNonAlloc(origin, boxSize, angleDegrees, aimDir.normalized, _raycastBuffer, combatProfile.gamePadPlatformAssistDistance, LayerMask.GetLayerMasks.Ground);
        _lastPlatformHitCount = platformHitCount;

        // The copy array only grows, and only the first platformHitCount entries are current.
        if (_lastPlatformHits == null || _lastPlatformHits.Length < platformHitCount)
        {
            _lastPlatformHits = new RaycastHit2D[platformHitCount];
        }

        RaycastHit2D? closestPlatformHit = null;
        float closestPlatformDistance = float.MaxValue;

        for (int i = 0; i < platformHitCount; i++)
        {
            _lastPlatformHits[i] = _raycastBuffer[i];
        }

        for (int i = 0; i < platformHitCount; i++)
        {
            if (_raycastBuffer[i].collider == null) continue;
            var hit = _raycastBuffer[i];

            if (hit.collider.CompareTag("MovingPlatform") || hit.collider.CompareTag("GamePadAnchor"))
            {
                float dist = (hit.point - origin).magnitude;
                if (dist < closestPlatformDistance)
                {
                    closestPlatformDistance = dist;
                    closestPlatformHit = hit;
                }
            }
        }

        if (closestPlatformHit.HasValue)
            return (closestPlatformHit.Value.point, closestPlatformHit.Value.collider);

        return null;
    }


    /// <summary>
    /// 바라보고있는 스냅 타겟이 존재할때 작동
    /// </summary>
    /// <param name="direction"></param>
    void CheckSnapAssist(Vector2 direction)
    {
        if (gamePadSnapTarget == null)
        {
            return;
        }

        var vectorToTarget = (Vector2)(gamePadSnapTarget.transform.position - GetColliderCenter());

        var hitCount = Physics2D.LinecastNonAlloc(GetColliderCenter(), gamePadSnapTarget.transform.position, _raycastBuffer, LayerMask.GetCollisionLayerMask.IgnorePlatform);

        // The lock is released if the target dies, is blocked, gets farther than the release
        // distance, or strays from the stick by more than the release angle. The aim window then
        // reopens.
        if (gamePadSnapTarget.IsDead || hitCount > 0 || vectorToTarget.magnitude > combatProfile.gamePadSnapReleaseDistance || Vector2.Angle(vectorToTarget, direction) > combatProfile.gamePadSnapReleaseAngle)
        {
            gamePadSnapTarget = null;
            gamePadAimActivateBuffer = Time.time + combatProfile.gamePadAimRenderTime;
            return;
        }

        var angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
        ShurikenAimHolder.transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>
    /// 주변 있는 스냅 타겟 요청시
    /// </summary>
    /// <param name="aimDir"></param>
    /// <returns></returns>
    CharacterInGameEntity AcquireSnapTarget(Vector2 aimDir)
    {
        var hitCount = Physics2D.OverlapCircleNonAlloc(GetColliderCenter(), combatProfile.gamePadSnapAssistRadius, _colliderBuffer2, LayerMask.GetLayerMasks.Enemy | LayerMask.GetLayerMasks.Boss);
        CharacterInGameEntity target = null;

        var cosThreshold = Mathf.Cos(combatProfile.gamePadSnapAcquireAngle * Mathf.Deg2Rad);
        float minDistance = combatProfile.gamePadSnapAssistRadius;

        Vector2 aim = aimDir == Vector2.zero ? new Vector2(GetFaceDirection(), 0) : aimDir.normalized;

        for (int i = 0; i < hitCount; i++)
        {
            var col = _colliderBuffer2[i];
            if (col == null) continue;

            var vectorToTarget = (Vector2)(col.transform.position - GetColliderCenter());
            var dist = vectorToTarget.magnitude;

            bool inAngle = Vector2.Dot(aim, vectorToTarget.normalized) >= cosThreshold;
            bool inRange = dist <= minDistance;

            if (!inAngle || !inRange)
                continue;

            if (!col.CompareTag("MovingPlatform")
                && Physics2D.LinecastNonAlloc(GetColliderCenter(), col.transform.position, _raycastBuffer, LayerMask.GetCollisionLayerMask.IgnorePlatform) > 0)
                continue;

            minDistance = dist;
            target = Singleton<GameManager>.Instance.GetEntity<CharacterInGameEntity>(col.transform);
        }

        return target;
    }

    /// <summary>
    /// Gamepad returns a unit vector along the aim holder; mouse returns the raw, unnormalized
    /// vector to the cursor.
    /// </summary>
    public Vector3 GetThrowDirection()
    {
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            return ShurikenAimHolder.transform.rotation * Vector3.right;
        }
        return inputController.WorldScreenMousePosition() - GetColliderCenter();
    }

    public void DrawAimLineForGamepad()
    {
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            #region Color
            // Yellow means an enemy lock, cyan a platform target and white free aim.
            if (gamePadSnapTarget != null)
            {
                gamePadAimPointer.color = Color.yellow;
            }
            else if (gamePadPlatformTargetPoint != null)
            {
                gamePadAimPointer.color = Color.cyan;
            }
            else
            {
                gamePadAimPointer.color = Color.white;
            }
            #endregion

            if (gamePadSnapTarget == null)
            {
                var hitCount = Physics2D.RaycastNonAlloc(ShurikenAimHolder.transform.position, ShurikenAimHolder.transform.right, _raycastBuffer, combatProfile.ShurikenMaxDistance, LayerMask.GetCollisionLayerMask.IgnorePlatform);

                if (hitCount > 0)
                {
                    // A hit farther than 5 draws the line to it with the pointer; a nearer hit
                    // collapses the line and hides the pointer. No hit draws the full
                    // ShurikenMaxDistance.
                    if (_raycastBuffer[0].distance > 5)
                    {
                        gamdPadAimLineRenderer.SetPosition(0, gamdPadAimLineRenderer.transform.position);
                        gamdPadAimLineRenderer.SetPosition(1, _raycastBuffer[0].point);
                        gamePadAimPointer.gameObject.SetActive(true);
                        gamePadAimPointer.transform.position = _raycastBuffer[0].point;
                    }
                    else
                    {
                        gamdPadAimLineRenderer.SetPosition(0, gamdPadAimLineRenderer.transform.position);
                        gamdPadAimLineRenderer.SetPosition(1, gamdPadAimLineRenderer.transform.position);
                        gamePadAimPointer.gameObject.SetActive(false);
                    }

                }
                else
                {
                    gamdPadAimLineRenderer.SetPosition(0, gamdPadAimLineRenderer.transform.position);
                    gamdPadAimLineRenderer.SetPosition(1, gamdPadAimLineRenderer.transform.position + ShurikenAimHolder.transform.right * combatProfile.ShurikenMaxDistance);
                    gamePadAimPointer.gameObject.SetActive(false);
                }
            }
            else
            {
                gamdPadAimLineRenderer.SetPosition(0, gamdPadAimLineRenderer.transform.position);
                var targetPoint = gamePadSnapTarget.GetCollision<RaycastCollision2D>().GetCenter();
                gamdPadAimLineRenderer.SetPosition(1, targetPoint);
                gamePadAimPointer.gameObject.SetActive(true);
                gamePadAimPointer.transform.position = targetPoint;
            }
        }
    }

    #endregion

    /// <summary>
    /// The trigger area the player is standing in; Interactive input notifies its observers.
    /// </summary>
    public Trigger InAreaTrigger { get; set; }

    /// <summary>
    /// Keys without a case are ignored.
    /// </summary>
    private void InputActionEvent(KeyType keyType)
    {
        switch (keyType)
        {
            case KeyType.Move: OnInputMove(); break;
            case KeyType.Jump: OnInputJump(); break;
            case KeyType.Attack: OnInputAttack(); break;
            case KeyType.Throw: OnInputThrow(); break;
            case KeyType.Skill: OnInputSkill(); break;
            case KeyType.Skill2: OnInputSkill2(); break;
            case KeyType.Skill3: OnInputSkill3(); break;
            case KeyType.AirShuriken: OnInputAirShuriken(); break;
            case KeyType.Dash: OnInputDash(); break;
            case KeyType.Sit: OnInputSit(); break;
            case KeyType.Menu: OnInputMenu(); break;
            case KeyType.Refund: OnInputRefund(); break;
            case KeyType.RefundCancel: OnRefundCancel(); break;
            case KeyType.Interactive: OnInputInteractive(); break;
            case KeyType.RightStick: OnInputRightStick(); break;
            case KeyType.MultipleThrow: OnInputMultiThrow(); break;
            case KeyType.ShurikenClear: OnInputShurikenClear(); break;
        }
        return;
    }

    private float lastThrowTime = 0f;

    private void OnInputJump()
    {
        if (isInFog || (CheckStateFlag(PlayerStateFlags.AllIgnore)))
            return;

        // A head stuck beside a ceiling edge turns the player away, ends the climb and pushes four
        // skin widths back; that press does nothing else.
        if (Collision2D.CheckAbove())     // 현재 점프 중 얼굴이 끼일때(천장 옆면쪽 얼굴이 끼일 경우) 처리
        {
            float _dir = -Collision2D.CollisionInfo.faceDir;  // 충돌 후 방향 반대로

            Collision2D.Flip(_dir);
            Collision2D.ResetClimb();
            Collision2D.Move(_dir * Collision2D.SkinWidth * 4 * Vector3.right);

            return;
        }

        // The handler runs on press and release; JumpPressed tells them apart.
        if (inputController.JumpPressed)
        {
            // Jump while sitting drops through the platform.
            if (Collision2D.CollisionType == PlayerCollisionType.Sit)
            {
                PlatformDown();
                return;
            }

            if (CheckStateFlag(PlayerStateFlags.Dash) == false)
            {
                if (Collision2D.CanJump)
                {
                    if (CheckStateFlag(PlayerStateFlags.DashAttack) == false)
                        OnJumpUp();
                }
                else if (OnAirJumpUp())
                {
                    LateChangeState(PlayerStateType.AirJump);
                }
            }
        }
        else if (!inputController.JumpPressed)
        {
            OnJumpDown();
        }
    }

    private void OnInputAttack()
    {
        // Any attack input cancels a buffered throw.
        throwInputBufferTime = 0;

        if (CheckStateFlag(PlayerStateFlags.DashAttack) || CheckStateFlag(PlayerStateFlags.AllIgnore))
            return;

        if (CurrentStateType == PlayerStateType.Dash)
            return;

        // A selected target takes priority: with weak points left it becomes untargetable and the
        // DashAttack state gets it.
        if (NowSelectedEntity != null)
        {
            var entity = Singleton<GameManager>.Instance.GetEntity<CharacterInGameEntity>(NowSelectedEntity.transform);

            if (entity != null)
            {
                if (entity.WeakPoint <= 0)
                    return;

                entity.IsTargetable = false;
                GetState<PlayerDashAttackState>(PlayerStateType.DashAttack).TargetEnemy = entity;
                LateChangeState(PlayerStateType.DashAttack);
            }
        }
        else if (AttackTimeCoolTimeBuffer <= Time.time && Collision2D.CheckBelow() && Collision2D.CollisionInfo.below)
        {
            if (CurrentStateType == PlayerStateType.Attack)
            {
                currentState.HandleInput();
            }
            else
            {
                LateChangeState(PlayerStateType.Attack);
            }
        }
        else if (CanAirAttack)
        {
            // An air attack is refused when ground lies within AirAttackDistance below.
            if (Collision2D.GetGroundPoint(0, combatProfile.AirAttackDistance) != null)
                return;

            LateChangeState(PlayerStateType.JumpAttack);
        }
    }

    private void OnInputMultiThrow()
    {
        // Needs a full skill bar and spends all of it.
        if (PlayerRunTimeData.SkillPoint < PlayerRunTimeData.MaxSkillPoint)
            return;

        PlayerRunTimeData.AddSkillPoint(-PlayerRunTimeData.MaxSkillPoint);

        LateChangeState(PlayerStateType.MultiThrow);
    }

    private void OnInputThrow()
    {
        if (CurrentStateType == PlayerStateType.MultiThrow)
        {
            GetState(PlayerStateType.MultiThrow).HandleInput();
            return;
        }

        // On a gamepad with shurikens out, the throw button teleports instead.
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad && ThrowingShurikens.Count > 0)
        {
            OnInputSkill();
            return;
        }

        if (CanPerformThrow())
        {
            lastThrowTime = Time.time;
            throwInputBufferTime = Time.time + combatProfile.ShurikenThrowBufferTime;

            // When the keyboard shuriken-move binding equals the mouse throw binding, throwing
            // with shurikens out teleports. Throw state is skipped during attacks, but the buffer
            // set above still lets CheckThrowBuffer report it.
            if (Singleton<GameManager>.Instance.InputManager.AreBindingsSame("KB_ShurikenMove", "MS_Throw"))
            {
                if (ThrowingShurikens.Count > 0)
                {
                    OnInputSkill();
                }
                else if (CurrentStateType != PlayerStateType.Attack && CurrentStateType != PlayerStateType.JumpAttack)
                {
                    LateChangeState(PlayerStateType.Throw);
                }
            }
            else
            {
                if (CurrentStateType != PlayerStateType.Attack && CurrentStateType != PlayerStateType.JumpAttack)
                {
                    LateChangeState(PlayerStateType.Throw);
                }
            }
            // Timestamp read by OnInputSkill's duplicate filter.
            _lastThrowInputTime = Time.unscaledTime;
        }
    }

    private bool CanPerformThrow()
    {
        if (CurrentStateType == PlayerStateType.Throw)
        {
            return false;
        }

        if (CurrentStateType == PlayerStateType.DashAttack)
        {
            return false;
        }

        if (ThrowShurikenCoolTime > 0f)
        {
            return false;
        }

        if (!PlayerRunTimeData.CanThrowShuriken)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True while the buffer window is open and a throw is allowed; it does not look at the current
    /// state.
    /// </summary>
    public bool CheckThrowBuffer()
    {
        if (throwInputBufferTime < Time.time)
            return false;

        if (!PlayerRunTimeData.CanThrowShuriken)
            return false;

        if (ThrowShurikenCoolTime > 0f)
        {
            return false;
        }

        return true;
    }

    private void OnInputShurikenClear()
    {
        if (CurrentStateType == PlayerStateType.Throw)
            return;

        if (ThrowingShurikens.Count > 0)
        {
            // From the last: each one leaves the list as it is destroyed.
            for (int i = ThrowingShurikens.Count - 1; i >= 0; i--)
            {
                ThrowingShurikens[i].TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.FadeOut);
            }
        }
    }

    private void OnInputDash()
    {
        if (CurrentStateType == PlayerStateType.DashAttack ||
            CheckStateFlag(PlayerStateFlags.AllIgnore))
            return;

        // Dashing into the wall being climbed is ignored.
        if (Collision2D.CollisionInfo.climbingWall)
        {
            if (GetFaceDirection() == inputController.InputX)
            {
                return;
            }
        }

        if (CurrentDashCoolTime < Time.time)
        {
            InputDir.Set(inputController.InputX, inputController.InputY);
            CurrentDashCoolTime = Time.time + combatProfile.DashCoolTime;

            // A neutral dash from a wall or ceiling turns away from it. ChangeState switches
            // immediately, unlike the queued changes elsewhere.
            if (InputDir.x != 0)
            {
                Flip(InputDir.x);
            }
            else
            {
                if (Collision2D.CollisionInfo.climbingWall || Collision2D.CollisionInfo.climbingCeil)
                {
                    Flip(-GetFaceDirection());
                }
            }
            ChangeState(PlayerStateType.Dash);
        }
    }

    private void OnInputInteractive()
    {
        if (InAreaTrigger != null)
        {
            InAreaTrigger.NotifyObservers();
        }
    }

    private float skillInputBufferTime;

    /// <summary>
    /// Mouse gives the cursor side as ±1, and Mathf.Sign treats 0 as 1. Gamepad gives the facing,
    /// and other devices give the raw stick x.
    /// </summary>
    public float GetDirectionInput()
    {
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.MouseKeyboard)
        {
            return Mathf.Sign(inputController.WorldScreenMousePosition().x - Collision2D.GetCenter().x);
        }
        else if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad)
        {
            return Collision2D.CollisionInfo.faceDir;
        }

        return inputController.InputX;
    }

    private void OnInputSkill()
    {
        if (Time.unscaledTime - _lastThrowInputTime < INPUT_DUPLICATE_THRESHOLD)
        {
            return;
        }

        if (CurrentStateType == PlayerStateType.MultiThrow)
        {
            GetState<PlayerMultiThrowState>(PlayerStateType.MultiThrow).SkipThrow = true;
            return;
        }

        #region Stamina 감소 참조
        // The buffer is set before the state checks, so a press refused here can be retried by
        // CheckSkillBuffer.
        skillInputBufferTime = Time.time + combatProfile.ShurikenDashBufferTime;
        if (CurrentStateType == PlayerStateType.DashAttack || CurrentStateType == PlayerStateType.Dead)
            return;

        if (ThrowingShurikens.Count < 1)
            return;

        // The default cost is checked first, then a stuck enemy's own cost; either failure plays
        // the fail sound.
        if (PlayerRunTimeData.Stamina < combatProfile.StaminaDefaultCost)
        {
            Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenDashFail", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
            PlayerRunTimeData.CantShurikenDash();
            return;
        }
        #region 적 감지 코드
        // This uses the shuriken that has traveled the farthest, as CheckSkillBuffer and
        // ShurikenTeleport do.
        var farthestShuriken = ThrowingShurikens.OrderByDescending(s => s.CurrentDistance).First();
        if (farthestShuriken.StuckInGameEntity as EnemyInGameEntity is EnemyInGameEntity enemy)
        {
            if (PlayerRunTimeData.Stamina < enemy.staminaComponent.StaminaCost)
            {
                Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenDashFail", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
                PlayerRunTimeData.CantShurikenDash();
                return;
            }
        }

        #endregion
        #endregion

        // Only a shuriken that has hit something starts ShurikenDash.
        if (farthestShuriken.IsHit)
        {
            LateChangeState(PlayerStateType.ShurikenDash);
        }
    }

    /// <summary>
    /// Repeats OnInputSkill's checks while the buffer is open. It also refuses a door that cannot
    /// be hit.
    /// </summary>
    public void CheckSkillBuffer()
    {
        if (skillInputBufferTime < Time.time)
            return;

        if (CurrentStateType == PlayerStateType.DashAttack || CurrentStateType == PlayerStateType.Dead)
            return;

        if (ThrowingShurikens.Count < 1)
            return;

        if (PlayerRunTimeData.Stamina < combatProfile.StaminaDefaultCost)
        {
            Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenDashFail", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
            PlayerRunTimeData.CantShurikenDash();
            return;
        }

        var firstShuriken = ThrowingShurikens.OrderByDescending(s => s.CurrentDistance).FirstOrDefault();

        if (firstShuriken == null)
            return;
        if (firstShuriken.StuckInGameEntity is InteractiveDoor door)
        {
            if (!door.ShurikenComponent.canShurikenHit)
            {
                return;
            }
        }

        #region 적 감지 코드
        if (firstShuriken.StuckInGameEntity is EnemyInGameEntity enemy)
        {
            if (PlayerRunTimeData.Stamina < enemy.staminaComponent.StaminaCost)
            {
                Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenDashFail", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
                PlayerRunTimeData.CantShurikenDash();
                return;
            }
        }

        #endregion

        if (firstShuriken.IsHit)
        {
            LateChangeState(PlayerStateType.ShurikenDash);
        }
    }
    private void OnRefundCancel()
    {
        LateChangeState(PlayerStateType.Idle);
    }

    private void OnInputMove()
    {

    }

    private void OnInputSkill2()
    {
        if (CheckStateFlag(PlayerStateFlags.ShurikenDash) || CheckStateFlag(PlayerStateFlags.AllIgnore))
            return;

        // A strong attack needs ground, no running Attack, an expired cooldown and the runtime
        // allowance.
        if (!Collision2D.CheckBelow())
            return;
        if (CurrentStateType == PlayerStateType.Attack)
            return;

        if (strongAttackCoolTime > 0)
            return;

        if (!PlayerRunTimeData.CanStrongAttack)
            return;

        LateChangeState(PlayerStateType.StrongAttack);
    }

    private void OnInputSkill3()
    {

    }

    private void OnInputAirShuriken()
    {

    }

    private void OnInputSit()
    {

    }

    private void OnInputMenu()
    {
    }

    private void OnInputRefund()
    {
    }

    private void OnInputRightStick()
    {
        // Opens the gamepad aim window.
        gamePadAimActivateBuffer = Time.time + combatProfile.gamePadAimRenderTime;
        ShurikenAimHolder.gameObject.SetActive(true);
    }

    private void CheckWeakPoint()
    {
        // The aim line uses the selection from the previous frame. Outside every weak range, the
        // selection and its marks are cleared.
        CalculateKeyboardAimLine();

        if (CheckContactWeakPointRange())
        {
            CheckWeakPosition();
        }
        else
        {
            if (NowSelectedEntity != null)
            {
                NowSelectedEntity.Selected = false;
            }
            WeakMarkObject.SetActivate(false);
            shurikenAimPointer.gameObject.SetActive(false);
            NowSelectedEntity = null;
        }
    }

    public bool IsTimelinePlaying { get; private set; }

    PlayerTimelinePointMovePattern pointMovePattern = new();
    public PlayerTimelinePointMovePattern PointMovePattern => pointMovePattern;

    /// <summary>
    /// Input is cut and any dash ended; if the timeline has a start point, the player walks there,
    /// facing the sign of its x scale, before the coroutine ends.
    /// </summary>
    public IEnumerator OnTimelineStart(ITimelinePlayer player)
    {
        IsTimelinePlaying = true;
        inputController.SetInputable(false);

        Collision2D.Reset();
        ResetDashMovement();

        if (player.TimelineStartPoint != null)
        {
            pointMovePattern.TargetPoint = player.TimelineStartPoint.position;
            pointMovePattern.FrontDirectionX = Mathf.Sign(player.TimelineStartPoint.localScale.x);
            yield return pointMovePattern.CheckPattern(this, currentState);
        }
        yield return null;
    }

    public void OnTimelineStop(ITimelinePlayer player)
    {

    }

    public void OnTimelinePause(ITimelinePlayer player)
    {
    }

    public void OnTimelineResume(ITimelinePlayer player)
    {
        inputController.SetInputable(true);
    }

    public void OnTimelineComplete(ITimelinePlayer player)
    {
        IsTimelinePlaying = false;

        ResetDashMovement();

        // A fake cut scene ends here, leaving scale, Animator and binding flags as they are.
        if(player is TimelineModulePlayer module)
        {
            if (module.FakeCutScene)
                return;
        }       

        // Undoes any timeline changes to scale, flip, animation and bindings, then returns input.
        transform.localScale = Vector3.one;

        playerSpriteRenderer.flipX = false;

        Animator.enabled = true;
        Animator.speed = 1f;
        physicalBinding = false;
        renderAnimationBinding = false;
        inputController.SetInputable(true);
    }

    public void OnTimelineCommandExecute(ITimelinePlayer player)
    {
        BindingSetting(player);
    }

    private void BindingSetting(ITimelinePlayer player)
    {
        TimelineInGameBindingSettingData settingData;

        // A render binding faces the player right and turns the Animator off; a physical binding
        // stops LateUpdate moving the player.
        if (player.InGameBindingSettingDatas.TryGetValue(this, out settingData))
        {
            if (settingData.RenderAnimationBinding == true)
            {
                Flip(1);
            }

            Animator.enabled = settingData.RenderAnimationBinding == false;
            renderAnimationBinding = settingData.RenderAnimationBinding;
            physicalBinding = settingData.PhysicalBinding;
        }
    }

    public void TimelineStateInjection(string stateName)
    {
        if (string.IsNullOrWhiteSpace(stateName))
            return;

        // Finds any public or private instance method of the runtime type by name and runs it only
        // if it takes no parameters. A name with overloads, such as OnTeleport, makes GetMethod
        // throw AmbiguousMatchException.
        var methodInfo = (GetType().GetMethod(
            stateName,
            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance));
        if (methodInfo != null && methodInfo.GetParameters().Length == 0)
        {
            methodInfo.Invoke(this, null);
        }
        else
        {
            Debug.LogWarning($"[TimelineStateInjection] Method '{stateName}' not found or has parameters.");
        }
    }
    #region Unity Method
    /// <summary>
    /// Registers with the time manager, scene events, persistence, collision events and the
    /// coroutine runner; base.OnEnable runs last.
    /// </summary>
    protected override void OnEnable()
    {
        // Time.timeScale을 조절하기때문에 이벤트 구독보단 GameManager에서 시간을 컨트롤 
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
        // The scene listeners stay while the player is off (their menu mode branches need them), so an earlier
        // enable's are taken out before they are added again.
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnBeforeSceneChanged);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneChanged.RemoveListener(OnAfterSceneChanged);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneTransition.RemoveListener(OnAfterSceneTransition);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneChanged.AddListener(OnAfterSceneChanged);
        Singleton<GameManager>.Instance.SceneTranslationManager.OnAfterSceneTransition.AddListener(OnAfterSceneTransition);
        Singleton<GameManager>.Instance.DataManager.AddPersistenceData(Entity);

        Singleton<GameManager>.Instance.OnBackToMainMenu += ResetDashMovement;

        // Copied only on the first enable, so the outline tween affects this renderer alone.
        if (playerSpriteRenderer == null)
        {
            playerSpriteRenderer = GFX.GetComponent<SpriteRenderer>();
            // Instantiates a copy of the material so that tweening _InnerOutlineAlpha in
            // StaminaChangeEffectRoutine affects only this renderer; only the first enable copies.
            playerSpriteRenderer.material = Instantiate(playerSpriteRenderer.material);        // 캐릭터 마다 개체별 재질 생성
        }

        Collision2D.Landed += OnLand;
        Collision2D.FirstFall += OnFirstFall;
        Collision2D.FirstAir += OnFirstAir;
        Collision2D.WallHit += OnWallHit;
        Collision2D.WallOff += OnWallOff;
        Collision2D.UpSideCornered += OnUpSideCorner;
        Collision2D.Aboved += OnAbove;
        Collision2D.OnStuck += OnStuck;

        Singleton<GameManager>.Instance.CustomCoroutineManager.Add(Runner);

        base.OnEnable();
    }
    /// <summary>
    /// Stopping the blink restores the sprite's alpha and clears invincibility before the collision
    /// events are removed.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        StopBlinkEffect();
        Collision2D.Landed -= OnLand;
        Collision2D.FirstFall -= OnFirstFall;
        Collision2D.FirstAir -= OnFirstAir;
        Collision2D.WallHit -= OnWallHit;
        Collision2D.WallOff -= OnWallOff;
        Collision2D.UpSideCornered -= OnUpSideCorner;
        Collision2D.Aboved -= OnAbove;
        Collision2D.OnStuck -= OnStuck;

        Singleton<GameManager>.Instance.OnBackToMainMenu -= ResetDashMovement;

        Singleton<GameManager>.Instance.CustomCoroutineManager.Remove(Runner);
        Singleton<GameManager>.Instance.DataManager.UnregisterTimelineProvider(Entity.ID);
    }
    
    public void OnFirstGameStarted()
    {
        PlayerRunTimeData.Reset();
    }

    protected override void Awake()
    {
        // The cast truncates, so an x scale of 1.5 faces 1 and one of 0.5 passes 0. Facing is set
        // before the base Awake, then the entity is bound before Initialize.
        Flip((int)transform.localScale.x);
        base.Awake();
        Entity.Initialize(this);
        Initialize();
    }

    protected override void Start()
    {
        base.Start();
        TimeScale = 1;
        // Derives gravity and jump speeds from the profile's heights and apex time.
        gravity = -(2 * PhysicsProfile.maxJumpHeight) / Mathf.Pow(PhysicsProfile.timeToJumpApex, 2);
        maxJumpVelocity = Mathf.Abs(gravity) * PhysicsProfile.timeToJumpApex;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(gravity) * PhysicsProfile.minJumpHeight);
    }
    #endregion

    #region Update
    void Update()
    {
        InputDir.Set(inputController.InputX, inputController.InputY);

        // Outside game mode, gamepad aim is cleared and nothing else updates.
        if (!Singleton<GameManager>.Instance.IsGameMode())
        {
            gamePadSnapTarget = null;
            gamePadPlatformTargetPoint = null;
            ShurikenAimHolder.gameObject.SetActive(false);
            return;
        }

        if (strongAttackCoolTime > 0)
        {
            strongAttackCoolTime -= Time.deltaTime;
        }

        if (Singleton<GameManager>.Instance.IsGameMode())
        {
            // Stamina regenerates by local game time, so it stops while local time is frozen.
            PlayerRunTimeData.AddStamina(combatProfile.StaminaIncreaseAmount * Time.deltaTime * TimeScale);
        }

        // The collision component picks the next state from contacts, and a change is queued.
        // All-ignore states skip this.
        if (!CheckStateFlag(PlayerStateFlags.AllIgnore))
        {
            var nextState = Collision2D.UpdateCollision(this);

            if (nextState != CurrentStateType)
            {
                LateChangeState(nextState);
            }
        }

        GamePadRigthStickAimSettings();

        CheckWeakPoint();

        // Facing follows collision only outside attacks, dashes, jump attacks and ceiling hangs.
        if (CurrentStateType != PlayerStateType.JumpAttack &&
            CheckStateFlag(PlayerStateFlags.Attack) == false &&
            CheckStateFlag(PlayerStateFlags.Dash) == false &&
            Collision2D.CollisionInfo.climbingCeil == false
            )
        {
            CheckFlip();
        }

        ControlWindBuffGfx();
    }
    #endregion

    #region LateUpdate
    /// <summary>
    /// Movement is skipped under a physical binding, frozen global or local time, a zero frame, or
    /// death.
    /// </summary>
    void LateUpdate()
    {
        if (physicalBinding)
            return;

        if (Time.timeScale <= 0)
            return;

        if (Mathf.Approximately(0, Time.deltaTime))
            return;

        if (TimeScale <= 0)
        {
            return;
        }

        if (CheckStateFlag(PlayerStateFlags.Dead))
        {
            return;
        }

        // The gravity curve move is checked before the plain curve move, so it wins if both flags
        // are set.
        if (CheckPhysicsFlag(PlayerPhysicsFlags.GravityDirectionMove))
        {
            CalculateDashPositionWithGravity();

            UpdateStateVariables();
            return;
        }

        if (CheckPhysicsFlag(PlayerPhysicsFlags.DirectionMove))
        {
            CalculateDashPosition();

            UpdateStateVariables();
            return;
        }

        // Hanging from a ceiling skips movement entirely. Attacks keep gravity but lose horizontal
        // speed, and the value Move returns becomes the starting velocity for the next frame.
        if (!Collision2D.CollisionInfo.climbingCeil)
        {
            CalculatedMovement();

            if (CheckStateFlag(PlayerStateFlags.Attack))
            {
                velocity.x = 0;
            }

            velocity = Collision2D.Move(velocity * Time.deltaTime * TimeScale);

            UpdateStateVariables();
        }
    }
    #endregion
}
