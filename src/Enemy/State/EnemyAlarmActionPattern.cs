/*
 * Pattern for an enemy that answers another enemy's alarm. On entry it switches to chase speed and
 * targets the alarming enemy, and its own check just queues Chase. The helpers serve subclasses:
 * CheckChaseState retargets the player when one is within leash range, CheckAttackRange tests for
 * the player in front within attack range with no wall between, and OnArrivedPathTargetPos
 * refreshes the path goal when a path is finished.
 */
using Enemy.StateMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

namespace Enemy.State
{
    public class EnemyAlarmActionPattern : EnemyPattern
    {
        /// <summary>
        /// One-slot buffer for the non-allocating overlap query; only the hit count is read.
        /// </summary>
        Collider2D[] collderBuffer = new Collider2D[1];
        RaycastHit2D[] raycastHitBuffer = new RaycastHit2D[1];

        /// <summary>
        /// Must be set before Enter, which reads its Entity as the new target.
        /// </summary>
        public EnemyStateMachine SourceEnemy;
        Vector3 targetPos;

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_ChaseSpeed);
            stateMachine.SetTarget(SourceEnemy.Entity);
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            stateMachine.LateChangeState(EnemyStateType.Chase);
        }

        protected bool CheckChaseState(ref EnemyStateMachine stateMachine)
        {
            // A leash range of zero or less counts as always in range, so such an enemy always
            // retargets the player and chases.
            if (Physics2D.OverlapCircleNonAlloc(stateMachine.transform.position, stateMachine.Profile.LeashRange, collderBuffer, VelvaBex.LayerMask.GetLayerMasks.Player) > 0
                || stateMachine.Profile.LeashRange <= 0.0f)
            {
                stateMachine.SetTarget(GameManager.Instance.PlayerStateMachine.Entity);
                stateMachine.LateChangeState(EnemyStateType.Chase);
                return true;
            }
            return false;
        }

        protected bool CheckAttackRange(EnemyStateMachine stateMachine, EnemyState state)
        {
            if (state.CheckFaceSightRange(true, stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player)
                && !state.CheckWallPoint(GameManager.Instance.PlayerStateMachine.GetColliderCenter()))
            {
                return true;
            }
            return false;
        }

        protected virtual void OnArrivedPathTargetPos(EnemyStateMachine stateMachine, EnemyState state)
        {
            // The goal cell is the ground tile under the target enemy, or the player's grid cell
            // when the target is not an enemy entity.
            var enemyInGameEntity = stateMachine.Target as EnemyInGameEntity;
            if (enemyInGameEntity != null)
            {
                stateMachine.TargetPathGridPos = enemyInGameEntity.EnemyStateMachine.Collision2D.GetGrondTilePoint();
            }
            else
            {
                stateMachine.TargetPathGridPos = GameManager.Instance.PathFindingManager.PlayerGridPos();
            }

            // Within 0.025 along x of the goal cell, the enemy counts as arrived and queues Idle
            // instead of pathing again.
            if (Mathf.Abs(stateMachine.NowPathGridPos.x - stateMachine.TargetPathGridPos.x) < 0.025f)
            {
                stateMachine.LateChangeState(EnemyStateType.Idle);
                return;
            }

            stateMachine.SetPath(stateMachine.Collision2D.GetGrondTilePoint(),
                   GameManager.Instance.PathFindingManager.TileGridCellToWorldPos(stateMachine.Target.transform.position));

            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase, true);
        }
    }
}
