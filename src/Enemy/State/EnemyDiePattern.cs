/*
 * The death pattern, which adds nothing to the base Enter.
 */
using Enemy.StateMachine;

namespace Enemy.State
{
    public class EnemyDiePattern : EnemyPattern
    {
        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
        }
    }
}
