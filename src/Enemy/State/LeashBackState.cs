/*
 * The state that returns an enemy to its leash point, run by EnemyLeashBackPattern.
 */
using Enemy.State;

namespace Enemy.State
{
    public class LeashBackState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyLeashBackPattern();
    }
}
