/*
 * Makes the enemy step away from the player. On entry it stops horizontal motion and, for the
 * sword man, starts a back-step voice from the sound pool. The pattern then turns toward the
 * player, plays the back-step clip and drives a curve movement from the profile's back-step
 * settings. Idle is queued only after both the clip and the movement have finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy.State
{
    public class BackStepState : EnemyState
    {
        public override EnemyPattern Pattern { get; set; } = new EnemyBackStepPattern();
    }

    public class EnemyBackStepPattern : EnemyPattern
    {
        public override void Enter(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            base.Enter(stateMachine, state);
            stateMachine.SetMoveX(0);
            if (stateMachine is EnemySwordMan swordman)
            {
                FMODUnity.EventReference value;
                FmodSfxPool.Instance.SoundProfile.SwordMan.TryGetValue("BackStepVoice", out value);
                FmodSfxPool.Instance.Borrow(value, stateMachine.transform)
                        .start();
            }
        }

        public override IEnumerator CheckPattern(Enemy.StateMachine.EnemyStateMachine stateMachine, EnemyState state)
        {
            yield return base.CheckPattern(stateMachine, state);
            // Facing compares collider centers rather than transforms; a player to the right gives
            // a positive difference.
            stateMachine.Flip(GameManager.Instance.PlayerStateMachine.Collision2D.GetCenter().x - stateMachine.GetColliderCenter().x);
            stateMachine.ChangeAnimation(VelvaBex.Enemy.Animation.GetAnimationParameter.BackStep);

            var movementInfo = stateMachine.Profile.BackStepMovementInfo;
            stateMachine.CurveMovement(movementInfo.Curve, movementInfo.Distance, movementInfo.Time);

            yield return state.CheckAnimationEnd();
            // The curve movement can outlast the clip, so the pattern waits for the movement to
            // stop before leaving.
            while (stateMachine.IsCurveMovement)
                yield return MyWaitForUpdate.Get();
            stateMachine.LateChangeState(EnemyStateType.Idle);
        }
    }
}
