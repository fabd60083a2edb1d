/*
 * Holds an enemy in a guard stance for a set time or until its defence meter is used up, and then
 * returns it to Idle. Enter fills the meter and stops movement. CheckPattern raises the stamina
 * cost while guarding and adds a groggy pause if the guard breaks. Exit hides the defence UI and
 * puts back the common stamina cost, so the cost is reset however the state ends.
 */
using VelvaBex.Enemy.Animation;
using Enemy.StateMachine;
using System.Collections;
using UnityEngine;


namespace Enemy.State
{
    public class EnemyDefencePattern : EnemyPattern
    {
        public override void Enter(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            // The meter starts full, so the guard lasts the full DefenceTime unless hits drain
            // Defence to 0.
            stateMachine.Entity.DefenceAllFill();
            stateMachine.SetMoveX(0);
        }
        public override void Exit(EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Exit(stateMachine, state);
            stateMachine.Entity.SetActiveDefenceUI(false);
            stateMachine.Entity.SetStaminaCost(stateMachine.commonEnemyProfile.StaminaCost);
        }

        public override IEnumerator CheckPattern(EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);

            stateMachine.Entity.SetStaminaCost(stateMachine.Profile.DefenceStaminaCost);

            stateMachine.ChangeAnimation(GetAnimationParameter.Defence, false);

            // Example: entering at Time.time 5 with DefenceTime 2 ends the guard at 7, unless
            // Defence reaches 0 sooner.
            float defenceTime = Time.time + stateMachine.Profile.DefenceTime;
            while (Time.time < defenceTime && stateMachine.Entity.Defence > 0)
            {
                yield return MyWaitForUpdate.Get();
            }
            // A broken guard plays the damaged animation with Hit set. The enemy then waits
            // GroggyTime before going Idle, while a guard that timed out goes Idle straight away.
            if (stateMachine.Entity.Defence <= 0)
            {
                stateMachine.Animator.SetBool(GetAnimationParameter.Hit, true);
                stateMachine.ChangeAnimation(GetAnimationParameter.Damaged, false);
                yield return new MyWaitForSeconds(stateMachine.Profile.GroggyTime);
            }

            stateMachine.LateChangeState(EnemyStateType.Idle);
        }
    }
}
