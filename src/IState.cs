/// <summary>
/// A state of StateMachine: T1 is the state enum, T2 the state class itself, T3 the machine,
/// TEntity its entity and TCollision its collision body.
/// </summary>
public interface IState<T1, T2, T3, TEntity, TCollision>
{
    T3 StateMachine { get; set; }
    void Initialize();
    void Enter();
    void Exit();
    void HealthChanged(float value);
    void HealthRatioChanged(float value);
    void OnDamaged(DamageInfo damageInfo);
    void Release();
}
