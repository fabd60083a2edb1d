/*
 * Starts a run by playing the ready clip and sound, then checks each update until Velocity.x is
 * within 0.01 of TargetVelocityX before switching to Run. Losing ground leads to Falling, while
 * touching a wall or releasing horizontal input returns to Idle.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerRunReadyState : PlayerGroundState
{
    public override void Enter()
    {
        StateMachine.ChangeAnimation(GetAnimationParameter.MoveReady, false);
        StateMachine.Animator.SetBool(GetAnimationParameter.IsRun, false);
        FmodSfxPool.Instance.PlaySound("RunReady", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        base.Enter();
    }

    public override IEnumerator Update()
    {
        // With a target of 6 and a velocity of 5.995 the gap is 0.005, so the loop ends and Run
        // follows.
        while (Mathf.Abs(StateMachine.TargetVelocityX - StateMachine.Velocity.x) > 1e-02f)
        {
            if (!CheckGround())
            {
                yield break;
            }
            if (StateMachine.Collision2D.CheckWall())
            {
                StateMachine.ChangeState(PlayerStateType.Idle);
                yield break;
            }

            if(StateMachine.inputController.InputX == 0)
            {
                StateMachine.ChangeState(PlayerStateType.Idle);
                yield break;
            }

            yield return MyWaitForUpdate.Get();
        }

        StateMachine.ChangeState(PlayerStateType.Run);
        yield break;

    }

}
