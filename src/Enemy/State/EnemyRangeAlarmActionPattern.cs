/*
 * Alarm response for ranged enemies. The enemy paths toward its target and, each frame, switches
 * to AttackReady against the player once the player is in attack range and not behind a wall.
 * Otherwise it follows the path, refreshes the goal on arrival and, when a targetable door is in
 * the way, runs the door-check pattern before going on.
 */
using Enemy.StateMachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

namespace Enemy.State
{
    public class EnemyRangeAlarmActionPattern : EnemyAlarmActionPattern
    {
        EnemyCheckDoorPattern checkDoorPattern = new EnemyCheckDoorPattern();

        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            excludedHashSet.Clear();
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            // The enter hook runs directly instead of the base check, because the base check would
            // queue Chase straight away.
            if (EnterEvent != null)
                yield return EnterEvent(state);

            stateMachine.SetPath(stateMachine.Collision2D.GetGrondTilePoint(),
                    GameManager.Instance.PathFindingManager.TileGridCellToWorldPos(stateMachine.Target.transform.position));
            while (true)
            {
                if (CheckAttackRange(stateMachine, state))
                {
                    stateMachine.SetTarget(GameManager.Instance.PlayerStateMachine.Entity);
                    stateMachine.LateChangeState(EnemyStateType.AttackReady);
                    yield break;
                }

                // While still en route, path receives the direction that is passed to SetMoveX.
                if (stateMachine.CheckPathRoot(out int path))
                {
                    OnArrivedPathTargetPos(stateMachine, state);
                }
                else
                {
                    stateMachine.SetMoveX(path);
                    stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Chase, true);

                    var door = state.CheckDoor();
                    if (door != null && door.IsTargetable)
                    {
                        stateMachine.Animator.SetInteger(VelvaBex.Enemy.Animation.GetAnimationParameter.Index, 1);
                        yield return checkDoorPattern.CheckPattern(stateMachine, state);
                    }
                }
                yield return MyWaitForUpdate.Get();
            }
        }
    }
}
