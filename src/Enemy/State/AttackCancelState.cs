/*
 * Plays the attack-cancel animation after the base pattern's check has run, waits for that clip to
 * finish, and then queues a change back to Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class AttackCancelState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyAttackCancelPattern();
    }

    public class EnemyAttackCancelPattern : EnemyPattern
    {
        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackCancel);
            // Yields until the state's animation check completes, so the Idle change below happens
            // only after the cancel clip has ended.
            yield return state.CheckAnimationEnd();
            stateMachine.LateChangeState(EnemyStateType.Idle);
        }
    }
}
