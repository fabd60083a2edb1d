/*
 * An enemy state whose behaviour comes entirely from an EnemyChasePattern.
 */
using UnityEngine;

namespace Enemy.State
{
    public class ChaseState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyChasePattern();
    }
}
