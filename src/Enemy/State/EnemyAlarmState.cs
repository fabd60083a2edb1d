/*
 * Raises an alarm. The enemy turns toward its target and calls ReceivedAlarm on every other enemy
 * whose ground tile lies within AlarmDistance along x and whose collider center has no wall or
 * ground between it and this enemy's. The alarm animation plays only on the first run of each
 * pattern instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class AlarmState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyAlarmPattern();
    }

    public class EnemyAlarmPattern : EnemyPattern
    {
        /// <summary>
        /// Never reset here, so later runs of the same pattern still send the alarm but skip the
        /// animation and the Idle change.
        /// </summary>
        protected bool isFirstEnter = true;

        public bool IsFirstEnter { get { return isFirstEnter; } }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            var enemyList = GameManager.Instance.GetEnemies();

            Vector2 gridCellPos = stateMachine.Collision2D.GetGrondTilePoint();
            stateMachine.Collision2D.Flip(stateMachine.Target.transform.position.x - stateMachine.transform.position.x);
            foreach (Enemy.StateMachine.EnemyStateMachine enemy in enemyList)
            {
                if (enemy == stateMachine)
                    continue;
                // Distance is measured only along x in grid units; e.g. AlarmDistance 5 reaches an
                // enemy 4 cells away but not one 5 cells away.
                if (Mathf.Abs(enemy.Collision2D.GetGrondTilePoint().x - gridCellPos.x) < stateMachine.Profile.AlarmDistance
                    && !Physics2D.Linecast(stateMachine.GetColliderCenter(), enemy.GetColliderCenter(),
                        VelvaBex.LayerMask.GetLayerMasks.Wall | VelvaBex.LayerMask.GetLayerMasks.HardWall | VelvaBex.LayerMask.GetLayerMasks.Ground | VelvaBex.LayerMask.GetLayerMasks.HardWall))
                {
                    enemy.ReceivedAlarm(stateMachine);
                }
            }

            yield return base.CheckPattern(stateMachine, state);

            if (isFirstEnter)
            {
                isFirstEnter = false;
                stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.Alarm);
                yield return state.CheckAnimationEnd();
                // Only the Alarm state itself goes back to Idle; an enemy that raises the alarm
                // from another state (the bow man's wind-up) carries on with it.
                if (state is AlarmState)
                    stateMachine.LateChangeState(EnemyStateType.Idle);
            }
        }
    }
}
