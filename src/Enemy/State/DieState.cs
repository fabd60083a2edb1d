/*
 * The dying state, which runs EnemyDiePattern.
 */
using Enemy.State;
using Enemy.StateMachine;

namespace Enemy.State
{
    public class DieState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyDiePattern();
    }
}
