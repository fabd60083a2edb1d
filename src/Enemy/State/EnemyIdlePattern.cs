/*
 * Keeps an enemy standing still and, for Wild enemies only, watches for the player to attack or
 * chase. If the enemy stands away from its leash point longer than LeashWaitTime, it sends the
 * enemy back there. CheckPattern starts the wait timer and then runs CheckState to its end each
 * frame before holding the enemy still and showing Idle.
 */
using Enemy.StateMachine;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyIdlePattern : EnemyPattern
    {
        /// <summary>
        /// Absolute Time.time after which an idle enemy that is off its leash point may start to
        /// walk back.
        /// </summary>
        protected float leashWaitTimeBuffer;

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            CheckState(stateMachine, state);
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state); // EnterEvent ČŁĂâ ŔÔĽö ŔŻÁö

            // Example: a LeashWaitTime of 3 and a start at time 10 allow LeashBack from time 13
            // onward.
            leashWaitTimeBuffer = Time.time + stateMachine.Profile.LeashWaitTime;
            while (true)
            {
                yield return CheckState(stateMachine, state);
                // Movement is stopped only when a target speed is still set.
                if (stateMachine.Collision2D.TargetMoveSpeed != 0f)
                {
                    stateMachine.SetMoveX(0);
                }
                    
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Idle);

                yield return MyWaitForUpdate.Get();
            }
        }

        protected virtual IEnumerator CheckState(EnemyStateMachine stateMachine, EnemyState state)
        {
            // Non-Wild enemies never leave idle through this check.
            if (stateMachine.CharacterType == e_EnemyCharacterType.Wild)
            {
                // Holding a Target is enough to look for the player, even when the player is not
                // in chase sight.
                if (stateMachine.Target || state.CheckChaseSight() )
                {
                    if (!state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
                    {
                        if (state.CheckCenterSightRange(stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player))
                        {
                            stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                            stateMachine.LateChangeState(EnemyStateType.AttackReady);
                            yield break;
                        }
                        else if (stateMachine.Profile.LeashRange <= 0f || Mathf.Abs(Singleton<GameManager>.Instance.PlayerStateMachine.transform.position.x - stateMachine.LeashPoint.x) < stateMachine.Profile.LeashRange)
                        {
                            stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                            stateMachine.LateChangeState(EnemyStateType.Chase);
                            yield break;
                        }
                    }

                    // Reached only when no attack or chase started. The target is dropped and
                    // RunReady plays to its end before LeashBack is requested.
                    if (!stateMachine.ArrivedPos(stateMachine.LeashPoint) && leashWaitTimeBuffer < Time.time)
                    {
                        stateMachine.SetTarget(null);
                        stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.RunReady, false);
                        yield return state.CheckAnimationEnd();
                        stateMachine.LateChangeState(EnemyStateType.LeashBack);
                        yield break;
                    }
                }
            }
        }
    }
}
