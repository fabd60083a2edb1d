/*
 * Moves an enemy away from the player to a reachable floor spot and then returns it to Idle. Enter
 * shows the Chase animation, sets RunAwaySpeed and plans the escape path with CheckRunAwayPath
 * before the base Enter runs. CheckPattern follows that path each frame, passing through doors
 * that are not of one attack-only kind, and Exit clears the path and stops the enemy.
 */
using Enemy.StateMachine;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    //¸ďŔÔŔ˝ ±â°č¸Ç Ăß°ˇ µę ~7/26
    public class EnemyRunAwayPattern : EnemyPattern
    {
        /// <summary>
        /// Public so EnemyRetargetPattern reuses the same door handling.
        /// </summary>
        public EnemyCheckDoorPattern checkDoorPattern = new EnemyCheckDoorPattern();
        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase);

            stateMachine.SetTargetMoveSpeed(stateMachine.Profile.RunAwaySpeed);

            CheckRunAwayPath(stateMachine, state);

            base.Enter(stateMachine, state);
        }

        public override void Exit(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Exit(stateMachine, state);
            stateMachine.PathRoot.Clear();

            stateMachine.SetMoveX(0);
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);

            while (true)
            {
                if (!stateMachine.CheckPathRoot(out int result))
                {
                    stateMachine.SetMoveX(result);
                    LogicEvent?.Invoke(state);

                    InGameEntity door = state.CheckDoor();
                    var d = door as InteractiveDoor;
                    // Any door of another kind is opened. An InteractiveDoor whose flags are
                    // exactly AffectedByAttack together with AffectedByStrongAttack is passed by,
                    // while other flag sets, or only one of the two, are still opened.
                    if (door != null && door.IsTargetable && (d == null || d.InteractableType != (InteractableType.AffectedByAttack | InteractableType.AffectedByStrongAttack)))
                    {
                        // Only rifle enemies play the pooled kick sound, bound to their transform.
                        if (stateMachine is EnemyRifleMan)
                        {
                            Singleton<FmodSfxPool>.Instance.SoundProfile.RifleMan.TryGetValue("Kick", out EventReference value);
                            Singleton<FmodSfxPool>.Instance.Borrow(value, stateMachine.transform).start();
                        }

                        stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        yield return checkDoorPattern.CheckPattern(stateMachine, state);
                    }
                }
                else
                {
                    // A true result means the path is finished, so the loop ends and Idle is
                    // requested.
                    break;
                }

                yield return MyWaitForUpdate.Get();
            }

            stateMachine.LateChangeState(EnemyStateType.Idle);
        }

        protected void CheckRunAwayPath(EnemyStateMachine stateMachine, EnemyState state)
        {
            Vector3 objectPos = stateMachine.Collision2D.GetGrondTilePoint();
            // dir is +1 when the enemy is right of the player's grid cell and -1 when left.
            // Unity's Mathf.Sign returns 1 for 0, so a tie flees right.
            int dir = (int)Mathf.Sign((objectPos - Singleton<GameManager>.Instance.PathFindingManager.PlayerGridPos()).x);
            int distance = stateMachine.Profile.RunAwayDistance;
            float offset = stateMachine.Profile.RunAwayOffset;

            objectPos = stateMachine.Collision2D.GetGrondTilePoint();
            // Example: enemy at x 5, player at x 2 and RunAwayDistance 6 give dir 1 and a first
            // goal at x 11.
            Vector3 endPos = objectPos + (Vector3)Vector3Int.right * dir * distance;

            // When the wall and edge check moves the goal, it is pulled back toward the enemy by
            // RunAwayOffset so the goal is not flush with the wall.
            if (stateMachine.Collision2D.CheckWallAndGroundEdgePoint(ref endPos, Vector3Int.right * dir, distance))
            {
                endPos += Vector3.right * -dir * offset;
            }

            endPos = stateMachine.Collision2D.CheckGroundPath(objectPos, endPos, offset);

            state.CheckLeashBackPoint(ref endPos);

            // A goal less than 2 units away means the chosen side is blocked. The enemy then tries
            // the far side of the player instead. Example: player at x 2, dir 1 and distance 6
            // give x -4.
            if (Mathf.Abs(endPos.x - objectPos.x) < 2f)
            {
                endPos.x = Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D.RayOrigins.bottomCenter.x + (-dir * distance);
                // The checks are mirrored: the wall test faces -dir, and the offset now pulls back
                // by +dir.
                if (stateMachine.Collision2D.CheckWallAndGroundEdgePoint(ref endPos, Vector3Int.right * -dir, distance))
                {
                    endPos += Vector3.right * dir * offset;
                }

                endPos = stateMachine.Collision2D.CheckGroundPath(objectPos, endPos, offset);

                state.CheckLeashBackPoint(ref endPos);
            }

            // The goal is put at the enemy's own foot height before nearby free spots are
            // searched, so the search starts on the enemy's floor.
            endPos.y = stateMachine.Collision2D.RayOrigins.bottomCenter.y;
            endPos = Singleton<GameManager>.Instance.PathFindingManager.FindNearestNonOverlapPosition(endPos, 3, 50, true);


            stateMachine.SetPath(objectPos, endPos);
        }
    }
}
