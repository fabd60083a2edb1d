/*
 * Runs EnemyRetargetPattern, which flees and then turns back to attack.
 */
using Enemy.State;

namespace Enemy.State
{
    public class RetargetState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyRetargetPattern();
    }
}
