/*
 * Winds up an attack. The enemy stops, the animator index is set to the chosen attack, the enemy
 * turns toward its target and the ready clip plays. After the clip ends, an extra ready delay
 * scaled by movement speed runs out before AttackConfirm is queued. The state's Retargetalbe flag
 * is set back to true by AttackState.Exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class AttackReadyState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyAttackReadyPattern();
        public bool Retargetalbe = true;
    }

    public class EnemyAttackReadyPattern : EnemyPattern
    {
        protected float attackReadyTimeBuffer;

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            // An enemy that is inactive in the hierarchy returns at once, so no animation or
            // facing change is applied.
            if (!stateMachine.gameObject.activeInHierarchy)
                yield break;
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.SetMoveX(0);
            stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, stateMachine.AttackIndex);

            attackReadyTimeBuffer = stateMachine.AttackInfo.AttackCheckInfo.AttackReadyTime;
            // The sign of the horizontal gap sets the facing; a target to the left gives a
            // negative value.
            stateMachine.Flip(stateMachine.Target.transform.position.x - stateMachine.transform.position.x);

            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.AttackReady);

            while (!stateMachine.CheckAnimationEnd() || attackReadyTimeBuffer > 0f)
            {
                if (stateMachine.CheckAnimationEnd())
                {
                    attackReadyTimeBuffer -= Time.deltaTime * stateMachine.MovementSpeed;
                }

                LogicEvent?.Invoke(state);
                yield return MyWaitForUpdate.Get();
            }
            stateMachine.LateChangeState(EnemyStateType.AttackConfirm);
        }
    }
}
