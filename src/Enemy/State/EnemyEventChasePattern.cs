/*
 * Chase pattern that keeps chasing and reports the attack range through callbacks instead of
 * switching to AttackReady. It does not call the base CheckPattern. It invokes EnterEvent itself
 * and sets chase speed again, then runs the same path, door and arrival steps as
 * EnemyChasePattern. Listeners on OnAttackRangeIn and OnAttackRangeOut decide what happens when
 * the player is in reach.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyEventChasePattern : EnemyChasePattern
    {
        /// <summary>
        /// Raised every frame the player is in attack sight while the enemy is within leash, not
        /// only when this changes.
        /// </summary>
        public Action<EnemyState> OnAttackRangeIn;
        /// <summary>
        /// Raised every frame the player is out of attack sight while the enemy is within leash.
        /// Outside the leash, neither callback is raised.
        /// </summary>
        public Action<EnemyState> OnAttackRangeOut;

        public override void Enter(StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            // Set after base.Enter, so this fixed 1-unit re-path gap replaces the one taken from
            // the attack range.
            nextPathDistance = 1f;
        }

        public override IEnumerator CheckPattern(StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            if (!stateMachine.gameObject.activeInHierarchy)
            {
                yield break;
            }

            if (EnterEvent != null)
            {
                // The value EnterEvent returns is yielded, so the chase waits for it before
                // moving.
                yield return EnterEvent?.Invoke(state);
            }
            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_ChaseSpeed);

            // The loop has no exit of its own. It never requests a state change, except for any
            // that callbacks or the door pattern make.
            while (true)
            {
                if (CheckChaseState(stateMachine, state))
                {
                    if (CheckAttackRange(stateMachine, state))
                    {
                        OnAttackRangeIn?.Invoke(state);
                    }
                    else
                    {
                        OnAttackRangeOut?.Invoke(state);
                    }
                }

                if (!stateMachine.CheckPathRoot(out int result))
                {
                    LogicEvent?.Invoke(state);

                    stateMachine.SetMoveX(result);
                    stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase);

                    InGameEntity door = state.CheckDoor();
                    if (door != null && door.IsTargetable)
                    {
                        stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        yield return CheckDoorPattern.CheckPattern(stateMachine, state);
                    }
                }
                else
                {
                    yield return OnArrivedPathTargetPos(stateMachine, state);
                }

                yield return MyWaitForUpdate.Get();
            }
        }
    }
}
