/*
 * Plays the post-attack recovery animation, firing the logic event every frame until it ends, and
 * then picks the follow-up. If no combo is pending, it runs the wall-check pattern and switches to
 * Idle; otherwise it queues AttackReady for the next combo hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class AttackPostState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyAttackPostPattern();
    }

    public class EnemyAttackPostPattern : EnemyPattern
    {
        public EnemyPattern WallCheckPattern = new EnemyStateWallCheckPattern();

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackPost, true);
            while (!stateMachine.CheckAnimationEnd())
            {
                LogicEvent?.Invoke(state);
                yield return MyWaitForUpdate.Get();
            }

            // A combo index of zero ends the sequence; any other value loops back to AttackReady
            // and skips the Idle change below.
            if (stateMachine.ComboAttackIndex == 0)
            {
                yield return WallCheckPattern.CheckPattern(stateMachine, state);
            }
            else
            {
                stateMachine.LateChangeState(EnemyStateType.AttackReady);
                yield break;
            }
            stateMachine.ChangeState(EnemyStateType.Idle);
        }
    }
}
