/*
 * A defending state that runs EnemyDefencePattern.
 */
using Enemy.State;
using Enemy.StateMachine;
using UnityEngine;

namespace Enemy.State
{
    public class DefenceState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyDefencePattern();
    }
}
