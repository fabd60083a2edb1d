using System.Collections;
using Enemy.StateMachine;
using UnityEngine;

namespace Enemy.State
{
    /// <summary>
    /// Run-away for enemies that attack from afar: it follows the run-away path for at most
    /// RetargetTime seconds and then turns to attack again (AttackReady). A path that ends sooner
    /// ends the way a plain run-away does.
    /// </summary>
    public class EnemyThrowRetargetPattern : EnemyRunAwayPattern
    {
        public float RetargetTime { get; set; }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            float retargetAt = Time.time + RetargetTime;
            IEnumerator runAway = base.CheckPattern(stateMachine, state);

            while (runAway.MoveNext())
            {
                yield return runAway.Current;

                if (Time.time >= retargetAt)
                {
                    stateMachine.LateChangeState(EnemyStateType.AttackReady);
                    yield break;
                }
            }
        }
    }
}
