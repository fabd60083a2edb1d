/*
 * Walks an enemy back to its leash point at patrol speed while still watching for the player.
 * Enter plans the path to LeashPoint and Exit stops the enemy and clears the path. CheckPattern
 * drops the target and then loops each frame. Seeing the player switches to AttackReady or Chase,
 * while reaching the end of the path switches to Check for scouts and to Idle for others. Doors on
 * the way are handled by a private door pattern.
 */
using Enemy.StateMachine;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyLeashBackPattern : EnemyPattern
    {
        EnemyCheckDoorPattern checkDoorPattern = new EnemyCheckDoorPattern();

        private bool isCanChase;

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);

            stateMachine.SetPath(stateMachine.Collision2D.GetGrondTilePoint(), stateMachine.LeashPoint);
        }

        public override void Exit(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Exit(stateMachine, state);
            stateMachine.SetTargetMoveSpeed(0);
            stateMachine.PathRoot.Clear();
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);

            // The target is dropped only after the base pattern has run, so a target set during
            // that step does not survive.
            stateMachine.SetTarget(null);
            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_PatrolSpeed);

            while (true)
            {
                // The player must be in chase sight with no wall between before either switch is
                // considered.
                if (state.CheckChaseSight() && !state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
                {
                    if (state.CheckCenterSightRange(stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player))
                    {
                        stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                        stateMachine.LateChangeState(EnemyStateType.AttackReady);
                        // break leaves the loop, and nothing follows it, so the coroutine ends
                        // after asking for the state change.
                        break;
                    }
                    else if (stateMachine.Profile.LeashRange <= 0f || Mathf.Abs(stateMachine.Collision2D.GetGrondTilePoint().x - stateMachine.LeashPoint.x) < stateMachine.Profile.LeashRange)
                    {
                        stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                        stateMachine.LateChangeState(EnemyStateType.Chase);
                        break;
                    }
                }

                // A false result means path remains, and result is this frame's horizontal move.
                if (!stateMachine.CheckPathRoot(out int result))
                {
                    stateMachine.SetMoveX(result);

                    InGameEntity door = state.CheckDoor();
                    if (door != null && door.IsTargetable)
                    {
                        stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        yield return checkDoorPattern.CheckPattern(stateMachine, state);
                    }

                }
                else
                {
                    // Scouts resume checking at the leash point, while others stand idle.
                    if (stateMachine.IsScout)
                    {
                        stateMachine.LateChangeState(EnemyStateType.Check);
                    }
                    else
                    {
                        stateMachine.LateChangeState(EnemyStateType.Idle);
                    }

                    yield break;
                }

                // MoveX is set each frame while walking, so it replaces any animation the door
                // pattern left.
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.MoveX);

                yield return MyWaitForUpdate.Get();
            }
        }
    }
}
