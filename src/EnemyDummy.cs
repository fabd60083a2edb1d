/*
 * Enemy state machine that runs the base damage handling, then plays a pooled "DummyHit" sound at
 * its own transform.
 */
using Enemy.StateMachine;
using FMODUnity;

public class EnemyDummy : EnemyStateMachine
{
    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDamaged(DamageInfo damageInfo)
    {
        base.OnDamaged(damageInfo);
        
        Singleton<FmodSfxPool>.Instance.SoundProfile.CommonEnemy.TryGetValue("DummyHit",out EventReference commonHit);
        Singleton<FmodSfxPool>.Instance.Borrow(commonHit, this.transform, true).start();
    }
}
