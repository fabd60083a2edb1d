/*
 * A generic base MonoBehaviour that runs an enum-keyed state machine for an in-game entity. Awake
 * builds one state object per listed enum value and enters the start state. Transitions then go
 * through ChangeState, or through LateChangeState, which defers the change by one wait on the
 * coroutine runner. Entity health and damage events are forwarded to the current state. Animation
 * timing is tracked by elapsedTime, which FixedUpdate advances and ChangeAnimation resets. Path
 * following keeps a queue of grid waypoints and compares positions only on the x axis.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// T1 is the state enum, T2 the state base type, and T3 the concrete subclass. A state gets its
/// machine as T3 through the cast in OnBeforeStateInitialize, which fails if a subclass names a
/// different T3.
/// </summary>
public abstract class StateMachine<T1, T2, T3, TEntity, TCollision> : MonoBehaviour, ITimeObject
    where T1 : Enum
    where T2 : IState<T1, T2, T3, TEntity, TCollision>, new()
    where T3 : StateMachine<T1, T2, T3, TEntity, TCollision>
    where TEntity : InGameEntity
    where TCollision : RaycastCollision2D
{
    #region 레퍼런스
    [FoldoutGroup("래퍼런스", "[빌트인 정보]")]
    public TEntity Entity;
    [FoldoutGroup("래퍼런스", "[빌트인 정보]")]
    public TCollision Collision2D;
    [FoldoutGroup("래퍼런스", "[빌트인 정보]"), HideInInspector]
    public Animator Animator;
    #endregion

    private CustomCoroutine runner = new();
    public CustomCoroutine Runner => runner;

    [FoldoutGroup("스테이트머신 변수", "[빌트인 정보]")]
    [SerializeField]
    protected List<T1> List_e_States;
    /// <summary>
    /// Holds one state instance per enum value, filled only in Awake.
    /// </summary>
    protected Dictionary<T1, T2> Dic_States = new();

    [FoldoutGroup("스테이트머신 변수", "[빌트인 정보]")]
    [SerializeField]
    protected T2 currentState;
    protected T2 previousState;
    [FoldoutGroup("스테이트머신 변수", "[빌트인 정보]")]
    public bool IsAnimationDelay = false;
    private T1 currentStateType;
    public T1 CurrentStateType => currentStateType;

    protected float currentClipLength;
    protected float elapsedTime;
    private int currentAnimationHash;
    public int CurrentAnimationHash => currentAnimationHash;

    /// <summary>
    /// True while a deferred change is pending. ChangeState refuses every change during that time,
    /// so no direct change can overtake the queued one.
    /// </summary>
    private bool isLatedChange;
    public bool IsLatedChange => isLatedChange;

    public float MovementControlScale { get; set; } = 1;
    protected const float MoveOffset = 0.5f;

    public float MovementSpeed { get; protected set; } = 1;
    public float TimeScale { get; protected set; } = 1;

    protected abstract T1 StartStateTypeType { get; }

    public Queue<Vector3> PathRoot { get; set; } = new Queue<Vector3>();
    public Vector3 NowPathGridPos { get; set; }
    public Vector3 NextPathGridPos { get; set; }
    public Vector3 TargetPathGridPos { get; set; }


    protected virtual void Awake()
    {
        // With an empty list, no state is created and no start state is entered.
        if (List_e_States.Count <= 0)
        {
            return;
        }

        for (var i = 0; i < List_e_States.Count; i++)
        {
            var type = List_e_States[i];
            // A duplicate enum value in the serialized list is skipped, so each value keeps the
            // first instance created for it.
            if (Dic_States.ContainsKey(type))
            {
                continue;
            }

            var stateType = type.GetStateType();
            // IsSubclassOf is strict: a type equal to T2 itself, or one from another state family,
            // is not registered, and neither is a value whose mapping is null.
            if (stateType != null && stateType.IsSubclassOf(typeof(T2)))
            {
                var newState = (T2)Activator.CreateInstance(stateType);
                // The machine reference is assigned before Initialize, so a state can use it while
                // it initializes.
                OnBeforeStateInitialize(newState);
                newState.Initialize();
                Dic_States.Add(type, newState);
            }
        }


        // The start state is entered only if it was registered. Otherwise currentState keeps its
        // serialized value and nothing is entered.
        if (Dic_States.ContainsKey(StartStateTypeType))
        {
            currentState = Dic_States[StartStateTypeType];
            currentStateType = StartStateTypeType;
            currentState?.Enter();
        }
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        Entity.onDead.AddListener(OnDead);
        Entity.onHealthChanged.AddListener(OnHealthChanged);
        Entity.onHealthRatioChanged.AddListener(OnHealthRatioChanged);
        Entity.onDamaged.AddListener(OnDamaged);
        Entity.onDamageCanceled.AddListener(OnDamageCanceled);

        // Sets the last animation trigger again so the Animator resumes the current animation
        // after the object is re-enabled.
        ChangeAnimation(CurrentAnimationHash);
    }


    protected virtual void OnDisable()
    {
        Entity.onDead.RemoveListener(OnDead);
        Entity.onHealthChanged.RemoveListener(OnHealthChanged);
        Entity.onHealthRatioChanged.RemoveListener(OnHealthRatioChanged);
        Entity.onDamaged.RemoveListener(OnDamaged);
        Entity.onDamageCanceled.RemoveListener(OnDamageCanceled);
        
        // The check skips the time manager call when no GameManager instance exists.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.TimeManager.DescribeTimeObject(this.transform);
        }
    }

    protected virtual void FixedUpdate()
    {
        // Time.deltaTime inside FixedUpdate returns the fixed step, so elapsedTime grows by one
        // physics step per call.
        elapsedTime += Time.deltaTime;
    }

    protected virtual void OnDead(DamageInfo damageInfo)
    {
    }

    private void OnHealthChanged(float value)
    {
        // These forwarders call currentState directly and expect a state to have been entered.
        currentState.HealthChanged(value);
    }

    private void OnHealthRatioChanged(float value)
    {
        currentState.HealthRatioChanged(value);
    }

    protected virtual void OnDamaged(DamageInfo damageInfo)
    {
        currentState.OnDamaged(damageInfo);
    }

    protected virtual void OnDamageCanceled(DamageInfo damageInfo)
    {
    }

    protected virtual void OnDestroy()
    {
        currentState?.Release();
    }

    protected virtual void OnBeforeStateInitialize(T2 state)
    {
        state.StateMachine = (T3)this;
    }

    public bool ChangeState(T1 e_state)
    {
        if (isLatedChange) return false;

        // previousState is overwritten before the lookup, so it changes even when the call then
        // returns false.
        previousState = currentState;
        if (!Dic_States.ContainsKey(e_state)) return false;

        T2 newState = Dic_States[e_state];
        // States are compared by runtime class, so two enum values mapped to the same class count
        // as the same state and cause no transition.
        if (currentState?.GetType() == newState.GetType()) return false;
        
        currentState?.Exit();
        currentState = newState;
        currentStateType = e_state;
        currentState?.Enter();

        return true;
    }

    public void LateChangeState(T1 stateType, bool mustChanage = false)
    {
        // A request for the state already current is dropped. A second request while one is
        // pending is dropped too, unless mustChanage forces it to replace the pending one.
        if (EqualityComparer<T1>.Default.Equals(stateType, currentStateType) || (!mustChanage && isLatedChange))
        {
            return;
        }

            isLatedChange = true;
        Runner.StopBeforeCoroutine();
        Runner.StartCoroutine(LateChange(stateType));
    }

    private IEnumerator LateChange(T1 stateType)
    {
        yield return MyWaitForUpdate.Get();
        // The flag has to be cleared before ChangeState, because ChangeState returns false while
        // it is set.
        isLatedChange = false;
        ChangeState(stateType);
    }

    public T2 GetState(T1 e_state)
    {
        if (!Dic_States.ContainsKey(e_state)) return default;
        return Dic_States[e_state];
    }

    public T0 GetState<T0>(T1 e_state) where T0 : T2
    {
        if (!Dic_States.ContainsKey(e_state)) return default;
        // The cast throws if the stored state is not a T0. A missing key gives default instead.
        return (T0)Dic_States[e_state];
    }

    public T2 GetPreviousState()
    {
        return previousState;
    }

    public T2 GetCurrentState()
    {
        return currentState;
    }

    public virtual void OnTimeScaleChanged(float timeScale)
    {
    }

    public GameObject CreateEffect(string name, float angleZ = 0f, bool angleY = false, bool isTimeScale = true)
    {
        var effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.CreateObject(name, isTimeScale);
        effect.transform.position = transform.position;
        effect.transform.localEulerAngles = new Vector3(0, 0, angleZ);
        // An x scale of -1 mirrors the effect horizontally, and the z angle rotates it in the 2D
        // plane.
        effect.transform.localScale = new Vector3(angleY ? -1 : 1, 1, 1);

        return effect;
    }

    public GameObject CreateEffect(string name, Vector3 position, float angleZ, bool isFlip = false,
        bool isTimeScale = true)
    {
        var effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.CreateObject(name, isTimeScale);
        effect.transform.position = position;
        effect.transform.localEulerAngles = new Vector3(0, 0, angleZ);
        effect.transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1);

        return effect;
    }


    public string GetCurrentStateName()
    {
        if (currentState == null) return "None";
        return currentState.GetType().Name;
    }

    public Vector3 GetColliderCenter()
    {
        return Collision2D.Collider.bounds.center;
    }

    public virtual void ChangeAnimation(int AnimationHashInt, bool checkSameAnimation = false)
    {
        if (checkSameAnimation && IsSameAnimation(AnimationHashInt)) return;

        // The previous trigger is reset first so that an unused trigger cannot fire a later
        // transition. Resetting elapsedTime restarts the timing that the frame and end checks use.
        Animator.ResetTrigger(CurrentAnimationHash);
        Animator.SetTrigger(AnimationHashInt);

        elapsedTime = 0;
        IsAnimationDelay = false;
        currentAnimationHash = AnimationHashInt;
    }

    public bool IsSameAnimation(int AnimationHashInt)
    {
        return CurrentAnimationHash == AnimationHashInt;
    }

    public int GetCurrentAnimationFrame()
    {
        // Reads layer 0 only and expects at least one clip on it.
        var curStateInfo = Animator.GetCurrentAnimatorStateInfo(0);
        var curClipInfo = Animator.GetCurrentAnimatorClipInfo(0);
        var clip = curClipInfo[0].clip;
        var frameRate = clip.frameRate;
        var clipFrameCount = clip.length * frameRate;
        // Gives the seconds per frame at the state's playback speed. For a 1 s clip at 12 fps (12
        // frames) and speed 1, this is 1/12 s, so an elapsedTime of 1.25 s gives 15 % 12 = frame
        // 3. At speed 2 it is 1/24 s, so 0.5 s gives 12 % 12 = frame 0.
        var realFrameRateInSecond = 1f / curStateInfo.speed / frameRate;
        var currentFrame = Mathf.FloorToInt(elapsedTime / realFrameRateInSecond % clipFrameCount);
        return currentFrame;
    }

    public float GetCurrentAnimationLength()
    {
        var layerIndex = 0;
        return Animator.GetCurrentAnimatorStateInfo(layerIndex).length;
    }

    public float GetCurrentAnimationNormalizedTime()
    {
        var layerIndex = 0;
        return Animator.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime;
    }

    public bool CheckAnimationEnd()
    {
        currentClipLength = GetCurrentAnimationLength();
        // Compares elapsed time with the state's length in seconds. While IsAnimationDelay is set,
        // both this check and CheckAnimationFirst return false.
        if (!IsAnimationDelay && elapsedTime > currentClipLength)
        {
            return true;
        }

        return false;
    }

    public bool CheckAnimationFirst()
    {
        currentClipLength = GetCurrentAnimationLength();
        if (!IsAnimationDelay && elapsedTime < currentClipLength)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Yields once per MyWaitForUpdate while the condition holds. A condition that starts out false
    /// ends the loop at once.
    /// </summary>
    public IEnumerator WaitWhile(Func<bool> condition)
    {
        while (condition())
        {
            yield return MyWaitForUpdate.Get();
        }
    }



    public virtual void SetPath(Vector3 startPos, Vector3 endPos)
    {
        NowPathGridPos = startPos;
        TargetPathGridPos = endPos;

        // The path's points are copied into a new queue, which replaces any earlier route.
        var path = Singleton<GameManager>.Instance.PathFindingManager.PathFinding(NowPathGridPos, TargetPathGridPos, false);
        PathRoot = new Queue<Vector3>(path);

        // With no path, the current position is set to the target, so ArrivedTargetPos then
        // reports arrival.
        if (PathRoot.Count == 0)
        {
            NowPathGridPos = TargetPathGridPos;
            return;
        }


        // The first waypoint becomes the immediate goal and is taken off the queue.
        NextPathGridPos = PathRoot.Dequeue();
    }


    public virtual bool CheckPathRoot(out int dirX)
    {
        if (PathRoot != null)
        {
            // Refreshes the current position from the ground tile under the collider on each call.
            NowPathGridPos = Collision2D.GetGrondTilePoint();

            // Returns true with dirX 0 as soon as the queue is empty. That includes the call after
            // the last waypoint was dequeued, and arrival at that waypoint is not checked.
            if (PathRoot.Count == 0)
            {
                NextPathGridPos = NowPathGridPos;
                dirX = 0;
                return true;
            }
            else if (PathRoot.Count > 0)
            {
                // Moves on to the next waypoint once the current one is reached within MoveOffset
                // on x. It also moves on when horizontal movement is no larger than the skin
                // width, so a blocked entity does not wait forever on one waypoint.
                if (ArrivedNextPos() || Mathf.Abs(Collision2D.MoveAmount.x) <= Collision2D.SkinWidth)
                {
                    NextPathGridPos = PathRoot.Dequeue();
                }
            }
        }


        // Mathf.Sign returns 1 for zero, so equal x positions give dirX 1. When PathRoot is null,
        // the direction comes from the stored positions without refreshing them.
        dirX = (int)Mathf.Sign(NextPathGridPos.x - NowPathGridPos.x);
        return false;
    }

    public bool ArrivedPos(Vector3 pos)
    {
        // Only x is compared, with a tolerance of 0.5. For example, a ground tile at x 3.2 and a
        // target at x 3.6 differ by 0.4, which counts as arrived.
        return Mathf.Abs(Collision2D.GetGrondTilePoint().x - pos.x) < MoveOffset;
    }

    public bool ArrivedTargetPos()
    {
        // Uses the stored NowPathGridPos rather than a fresh ground check, so it reflects the last
        // update by SetPath or CheckPathRoot.
        return Mathf.Abs(TargetPathGridPos.x - NowPathGridPos.x) < MoveOffset;
    }

    public bool ArrivedNextPos()
    {
        return Mathf.Abs(NextPathGridPos.x - Collision2D.GetGrondTilePoint().x) < MoveOffset;
    }
}
