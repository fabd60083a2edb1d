/*
 * Runs the enemy's current attack and decides what follows it. Whenever the configured attack type
 * changes, AttackState swaps in the pattern type tied to that attack type. On exit it re-enables
 * retargeting in AttackReady and resets the animator index. EnemyAttackPattern is the shared base
 * for the attack patterns: it loads a post-attack delay on entry, and CheckNextState chooses the
 * next state.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class AttackState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyMeleePattern();

        protected EnemyAttackType attackType;

        public override void Enter()
        {
            // attackType starts at its default value, so the first Enter builds a new pattern only
            // if the configured type differs from that default; otherwise the initial
            // EnemyMeleePattern is kept.
            if (attackType != StateMachine.AttackInfo.AttackType)
            {
                var pattern = (EnemyPattern)Activator.CreateInstance(StateMachine.AttackInfo.AttackType.GetAttackPatternType());
                // Copying the three event hooks keeps handlers registered on the old pattern
                // working on its replacement.
                pattern.EnterEvent = Pattern.EnterEvent;
                pattern.LogicEvent = Pattern.LogicEvent;
                pattern.ExitEvent = Pattern.ExitEvent;
                Pattern = pattern;
                attackType = StateMachine.AttackInfo.AttackType;
            }
            base.Enter();
        }

        public override void Exit()
        {
            base.Exit();
            StateMachine.GetState<AttackReadyState>(EnemyStateType.AttackReady).Retargetalbe = true;
            // Index 0 resets the animator parameter that the attack patterns set to AttackIndex.
            StateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 0);
        }
    }

    public class EnemyAttackPattern : EnemyPattern
    {
        protected float attackTimeBuffer;

        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            attackTimeBuffer = stateMachine.AttackInfo.AttackCheckInfo.AttackPostDelayTime;
        }

        protected IEnumerator CheckNextState(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            // When an AttackPost state exists, it takes over at once, whatever the delay.
            if (stateMachine.GetState(EnemyStateType.AttackPost) != null)
            {
                stateMachine.LateChangeState(EnemyStateType.AttackPost);
                yield break;
            }

            if (attackTimeBuffer > 0f)
            {
                attackTimeBuffer -= Time.deltaTime * stateMachine.MovementSpeed;
            }
            else
            {
                if (stateMachine.ComboAttackIndex == 0)
                {
                    // The enemy chases when a player is inside the leash circle or the leash range
                    // is zero or less; otherwise it returns to Idle.
                    if (Physics2D.OverlapCircle(stateMachine.transform.position, stateMachine.Profile.LeashRange, VelvaBex.LayerMask.GetLayerMasks.Player)
                        || stateMachine.Profile.LeashRange <= 0.0f)
                    {
                        stateMachine.LateChangeState(EnemyStateType.Chase);
                        yield break;
                    }
                    else
                    {
                        stateMachine.LateChangeState(EnemyStateType.Idle);
                        yield break;
                    }
                }
                else
                {
                    stateMachine.LateChangeState(EnemyStateType.AttackReady);
                    yield break;
                }
            }
        }
    }
}
