/*
 * Drives an enemy along a path toward its Target and hands off to AttackReady once the player is
 * both within leash and inside the attack sight. Enter builds the first path and Exit clears it.
 * The CheckPattern coroutine loops once per frame, either stepping along PathRoot or, on arrival,
 * re-planning toward the target's current tile. CheckChaseState writes isCanChase each frame and
 * OnArrivedPathTargetPos reads it, so the two must run in that order. Doors met on the way are
 * handled by running CheckDoorPattern to its end before the loop goes on.
 */
using Enemy.StateMachine;
using FMOD.Studio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyChasePattern : EnemyPattern
    {
        /// <summary>
        /// Last result of CheckChaseState. When the path ends it decides whether to give up and go
        /// Idle or plan a new path.
        /// </summary>
        private bool isCanChase; //İ§Ŕű ŔŻÁöÇÏ´Â ĂßŔűÁöż© ĆÇ´Ü

        readonly Collider2D[] collderBuffer = new Collider2D[1];
        /// <summary>
        /// Public so subclasses can reuse the same door handling while chasing.
        /// </summary>
        public EnemyCheckDoorPattern CheckDoorPattern = new();
        /// <summary>
        /// Minimum horizontal gap between the target and the enemy before a new path is planned on
        /// arrival. Enter sets it from the attack range.
        /// </summary>
        protected float nextPathDistance = 0.5f;


        public bool IsStop { get; set; } = true;

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_ChaseSpeed);

            // Example: an AttackRange.x of 3 gives 1.5, so a target 1.5 units or less away
            // sideways does not cause a new path to be planned.
            nextPathDistance = stateMachine.Profile.AttackRange.x * 0.5f;

            // Target must already be set, because its transform is read here. The end point is
            // snapped to the target's tile and then passed through CheckLeashBackPoint, which may
            // move it.
            Vector2 startPos = stateMachine.Collision2D.GetGrondTilePoint();
            Vector3 endPos = Singleton<GameManager>.Instance.PathFindingManager
                .TileGridCellToWorldPos(stateMachine.Target.transform.position, 0);
            state.CheckLeashBackPoint(ref endPos);

            stateMachine.SetPath(startPos, endPos);
        }

        public override void Exit(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Exit(stateMachine, state);
            // Stopping the speed and clearing the path keeps the next state from inheriting a
            // leftover route.
            stateMachine.SetTargetMoveSpeed(0);
            stateMachine.PathRoot.Clear();
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            // A disabled enemy ends the coroutine at once, without the base pattern running.
            if (!stateMachine.gameObject.activeInHierarchy)
            {
                yield break;
            }

            yield return base.CheckPattern(stateMachine, state); // EnterEvent ČŁĂâ ŔÔĽö ŔŻÁö

            while (true)
            {
                // The && short-circuits, so the attack-range test runs only when the enemy is
                // within its leash. That call also refreshes isCanChase.
                if (CheckChaseState(stateMachine, state) && CheckAttackRange(stateMachine, state))
                {
                    stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                    stateMachine.LateChangeState(EnemyStateType.AttackReady);
                    yield break;
                }

                // A false result means the path is not finished, and result is the horizontal move
                // value for this frame. A true result goes to the arrival handler instead.
                if (!stateMachine.CheckPathRoot(out int result))
                {
                    LogicEvent?.Invoke(state);

                    stateMachine.SetMoveX(result);
                    stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase);

                    // The chase loop pauses until the door pattern finishes. Animator Index is set
                    // to 1 first.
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

        protected bool CheckChaseState(EnemyStateMachine stateMachine, EnemyState state)
        {
            // Measured on x only, from the enemy's ground tile to LeashPoint. Example: with
            // LeashPoint.x 10 and LeashRange 5, x 14 gives 4 < 5 and the chase goes on, while x 15
            // ends it. Only a LeashRange of exactly 0 counts as unlimited here.
            if (Mathf.Abs(stateMachine.Collision2D.GetGrondTilePoint().x - stateMachine.LeashPoint.x) < stateMachine.Profile.LeashRange ||
                stateMachine.Profile.LeashRange == 0)
            {
                isCanChase = true;
            }
            else
            {
                isCanChase = false;
            }

            return isCanChase;
        }

        protected bool CheckAttackRange(EnemyStateMachine stateMachine, EnemyState state)
        {
            // The player must have no wall between it and the enemy, and must be inside the
            // AttackRange sight box on the player layer.
            if (!state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
            {
                if (state.CheckCenterSightRange(stateMachine.Profile.AttackRange, VelvaBex.LayerMask.GetLayerMasks.Player))
                {
                    return true;
                }
            }

            return false;
        }

        protected IEnumerator OnArrivedPathTargetPos(EnemyStateMachine stateMachine, EnemyState state)
        {
            stateMachine.SetMoveX(0);

            // A leash break noted by CheckChaseState ends the chase here, at a path end, and not
            // in the middle of the path.
            if (!isCanChase)
            {
                stateMachine.LateChangeState(EnemyStateType.Idle);
                yield break;
            }

            // Seeing the player makes the player the target again. If the player is not seen, the
            // path goes to wherever the current Target stands.
            if (state.CheckChaseSight())
            {
                stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
            }

            Vector2 startPos = stateMachine.Collision2D.GetGrondTilePoint();

            Vector3 endPos = Singleton<GameManager>.Instance.PathFindingManager
                .TileGridCellToWorldPos(stateMachine.Target.transform.position, 0);

            // A new path is planned only when the target is more than nextPathDistance away on x.
            // Otherwise the old, now empty, path stays.
            if (Mathf.Abs(endPos.x - startPos.x) > nextPathDistance)
            {
                if (stateMachine.Profile.LeashRange > 0f)
                {
                    // Keeps the goal within the leash band. Example: LeashPoint.x 10 and
                    // LeashRange 5 give [5, 15], so a target at x 22 is clamped to 15.
                    float min = stateMachine.LeashPoint.x - stateMachine.Profile.LeashRange;
                    float max = stateMachine.LeashPoint.x + stateMachine.Profile.LeashRange;
                    endPos.x = Mathf.Clamp(endPos.x, min, max);
                }

                stateMachine.SetPath(startPos, endPos);
            }

            // Idle shows when there is no path left. A fresh path plays RunReady to its end before
            // Chase starts, but only if Chase is not already showing.
            if (stateMachine.PathRoot.Count == 0 && stateMachine.CurrentAnimationHash != VelvaBex.Enemy.Animation.GetAnimationParameter.Idle)
            {
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Idle);
            }
            else if (stateMachine.PathRoot.Count > 0 && stateMachine.CurrentAnimationHash != VelvaBex.Enemy.Animation.GetAnimationParameter.Chase)
            {
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.RunReady);
                yield return state.CheckAnimationEnd();
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase);
            }
        }
    }
}
