/*
 * Patrols an enemy between two waypoints on either side of it, pausing at each end for
 * PatrolWaitTime. A Wild enemy that sees the player with no wall between switches to Chase. Enter
 * sets patrol speed, computes both waypoints once and plans a path to the waypoint it faces. The
 * isWait flag shared between the loop and its helpers decides each frame whether to walk the path
 * or count down the pause. The waypoints are recomputed only on Enter and when the two have fallen
 * close together.
 */
using Enemy.StateMachine;
using System.Collections;
using UnityEngine;

namespace Enemy.State
{
    public class EnemyPatrolPattern : EnemyPattern
    {
        readonly RaycastHit2D[] hitbuffer = new RaycastHit2D[1];

        /// <summary>
        /// Left and right patrol end points as tile positions. ResetWayPoint fills them.
        /// </summary>
        private Vector3 wayPointLeftPos;
        private Vector3 wayPointRightPos;

        /// <summary>
        /// True from arrival at a waypoint until the pause ends. It sends the main loop to the wait
        /// step instead of path following.
        /// </summary>
        private bool isWait;

        public bool IsStop { get; set; } = true;

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.f_PatrolSpeed);

            stateMachine.SetMoveX(0);

            // Cleared here because the pattern instance survives between entries, and a stale true
            // would skip walking.
            isWait = false;
            ResetWayPoint(stateMachine);
            // Facing right (faceDir > 0) picks the right waypoint first, and any other value picks
            // the left.
            stateMachine.SetPath(stateMachine.Collision2D.GetGrondTilePoint(),  stateMachine.Collision2D.CollisionInfo.faceDir > 0f ? wayPointRightPos : wayPointLeftPos); // Äł¸ŻĹÍ ąćÇâ ±âÁŘŔ¸·Î °Ĺ¸®

            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.MoveX, false);
        }

        public override void Exit(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Exit(stateMachine, state);
            stateMachine.PathRoot.Clear();
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state); // EnterEvent ČŁĂâ ŔÔĽö ŔŻÁö

            while (true)
            {
                LogicEvent?.Invoke(state);

                // The same sight test as inside the pause, so a Wild enemy can be drawn into a
                // chase while walking or while waiting.
                if (stateMachine.CharacterType == e_EnemyCharacterType.Wild &&
                    state.CheckChaseSight() &&
                    !state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
                {
                    stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                    stateMachine.LateChangeState(EnemyStateType.Chase);
                    yield break;
                }

                if (!isWait)
                {
                    // A false result means path remains, and result is this frame's horizontal
                    // move.
                    if (!stateMachine.CheckPathRoot(out int result))
                    {
                        stateMachine.SetMoveX(result);
                    }
                    else
                    {
                        yield return OnArrivedWayPoint(stateMachine, state);
                    }
                }
                else
                {
                    yield return OnCompleteWaitTime(stateMachine, state);
                }

                yield return MyWaitForUpdate.Get();
            }
        }

        protected IEnumerator OnArrivedWayPoint(EnemyStateMachine stateMachine, EnemyState state)
        {
            // Sets the flag and returns at once, so the pause starts on the next frame of the main
            // loop.
            isWait = true;
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Idle, false);
            stateMachine.SetMoveX(0);

            yield break;
        }

        protected IEnumerator OnCompleteWaitTime(EnemyStateMachine stateMachine, EnemyState state)
        {
            // The countdown is local and starts over on each call. The whole pause runs inside
            // this one call, with a sight check each frame.
            float waitTime = stateMachine.Profile.PatrolWaitTime;
            while (waitTime > 0f)
            {
                if (stateMachine.CharacterType == e_EnemyCharacterType.Wild && 
                    state.CheckChaseSight() && 
                    !state.CheckWallPoint(Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter()))
                {
                    stateMachine.SetTarget(Singleton<GameManager>.Instance.PlayerStateMachine.Entity);
                    stateMachine.LateChangeState(EnemyStateType.Chase);
                    yield break;
                }

                waitTime -= Time.deltaTime;

                yield return MyWaitForUpdate.Get();
            }

            // Waypoints closer than about 0.71 units (squared distance below 0.5) are rebuilt from
            // the current spot. Example: x 3 and x 3.5 on one row give 0.25, so they are rebuilt.
            if ((wayPointLeftPos - wayPointRightPos).sqrMagnitude < 0.5f)
            {
                ResetWayPoint(stateMachine);
            }
            isWait = false;
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.MoveX, false);
            // Flip comes before faceDir is read, so the new path uses the facing after the flip,
            // which is normally the other waypoint.
            stateMachine.Flip();
            stateMachine.SetPath(stateMachine.Collision2D.GetGrondTilePoint(), stateMachine.Collision2D.CollisionInfo.faceDir > 0f ? wayPointRightPos : wayPointLeftPos); // Äł¸ŻĹÍ ąćÇâ ±âÁŘŔ¸·Î °Ĺ¸®
        }

        protected void ResetWayPoint(EnemyStateMachine stateMachine)
        {
            // Looks for a wall within ScoutDistance on each side. Each wall point found replaces
            // the default point ScoutDistance away.
            Vector3? right = stateMachine.Collision2D.GetWallPoint(Vector3.right, stateMachine.ScoutDistance, true);
            Vector3? left = stateMachine.Collision2D.GetWallPoint(Vector3.left, stateMachine.ScoutDistance, true);
            
            // Defaults are the tile points ScoutDistance ahead and behind. They stay when no wall
            // is hit on that side.
            wayPointRightPos = stateMachine.Collision2D.GetDirectionTilePoint(stateMachine.ScoutDistance);
            wayPointLeftPos = stateMachine.Collision2D.GetDirectionTilePoint(-stateMachine.ScoutDistance);

            if (right.HasValue)
            {
                wayPointRightPos = stateMachine.Collision2D.GetTilePoint(right.Value);
            }
            if (left.HasValue)
            {
                wayPointLeftPos = stateMachine.Collision2D.GetTilePoint(left.Value);
            }
        }
    }
}
