/*
 * Runs EnemyRunAwayPattern, which moves the enemy away from the player.
 */
using Enemy.State;
using UnityEngine;

namespace Enemy.State
{
    public class RunAwayState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyRunAwayPattern();
    }
}
