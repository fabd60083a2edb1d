/*
 * Base for every player state, with serialized UnityEvent hooks for the inspector. Enter publishes
 * the current state type on the event bus, fires EnterEvent and starts Update as a coroutine on
 * StateMachine.Runner, keeping the instance so Exit can stop exactly that one. Subclasses that
 * call base.Enter last finish their setup before Update begins. The helpers wait on StateMachine's
 * animation end check.
 */
using VelvaBex.Player.Animation;
using System.Collections;
using UnityEngine.Events;

[System.Serializable]
public class PlayerState : IState<PlayerStateType, PlayerState, PlayerStateMachine, PlayerInGameEntity, PlayerCollision2D>
{
    [UnityEngine.SerializeField] protected UnityEvent EnterEvent = new UnityEvent();
    [UnityEngine.SerializeField] protected UnityEvent ExitEvent = new UnityEvent();
    [UnityEngine.SerializeField] protected UnityEvent HandleEvent = new UnityEvent();
    /// <summary>
    /// Set on each Enter; Exit stops this instance.
    /// </summary>
    protected IEnumerator CurrentUpdate;

    public PlayerStateMachine StateMachine { get; set; }
    public virtual PlayerCombatProfile Profile { get; set; }

    public void Initialize()
    {
    }

    public virtual void Enter()
    {
        Singleton<GameManager>.Instance.EventBusManager.Publish<PlayerStateEvent>(new PlayerStateEvent(StateMachine.CurrentStateType));
        EnterEvent?.Invoke();
        CurrentUpdate = Update();
        StateMachine.Runner.StartCoroutine(CurrentUpdate);
    }

    public virtual void Exit()
    {
        ExitEvent?.Invoke();
        StateMachine.Runner.StopCoroutine(CurrentUpdate);
    }

    public virtual IEnumerator Update()
    {
        yield return null;
    }

    public virtual void HandleInput()
    {
    }

    public virtual void OnDrawGizmos() { }
    public void Dead()
    {
    }
    public void HealthChanged(float value)
    {
        
    }

    public void OnDamaged(DamageInfo damageInfo)
    {
        
    }

    public void OnHealed(DamageInfo damageInfo)
    {
        
    }

    public void HealthRatioChanged(float value)
    {
        
    }

    public virtual bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // By default, health changes are allowed unless isInvisible is set; the dash, hit and
        // shuriken dash states override this to refuse all of them.
        return !StateMachine.isInvisible;
    }

    public void Release()
    {
        
    }

    public void AddEndEvent(UnityAction action)
    {
        // Listeners are added to EnterEvent, so they run on every Enter.
        EnterEvent.AddListener(action);
    }

    public UnityEvent GetEnterEvent()
    {
        return EnterEvent;
    }

    public float GetFaceDirection()
    {
        return StateMachine.GetFaceDirection();
    }


    public IEnumerator CheckAnimationEnd()
    {
        while (!StateMachine.CheckAnimationEnd())
        {
            yield return MyWaitForUpdate.Get();
        }
    }


    /// <summary>
    /// The logic runs once per update before each wait; if the animation has already ended, it
    /// never runs.
    /// </summary>
    public IEnumerator CheckAnimationEnd(System.Action logicEvent)
    {
        while (!StateMachine.CheckAnimationEnd())
        {
            logicEvent?.Invoke();
            yield return MyWaitForUpdate.Get();
        }
    }

    
    
}
