/*
 * Plays the jump clip, then a wall-jump sound when the previous state was Climb, or a jump sound
 * with an effect otherwise, before base.Enter starts Update. Update watches the rise: downward
 * velocity switches to Falling, and landing while still in this state chooses Run or Idle by
 * horizontal input.
 */
using System.Collections;
using VelvaBex.Player.Animation;

public class PlayerJumpState : PlayerAirState
{
    public override void Enter()
    {
        StateMachine.ChangeAnimation(GetAnimationParameter.Jump, false);

        if (StateMachine.GetPreviousState() != StateMachine.GetState(PlayerStateType.Climb))
        {
            FmodSfxPool.Instance.PlaySound("Jump", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
            StateMachine.CreateEffect("Eff_Player_Jump");
        }
        else
        {
            FmodSfxPool.Instance.PlaySound("WallJump", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        }

        base.Enter();
    }

    public override IEnumerator Update()
    {
        while (!StateMachine.Collision2D.CollisionInfo.below)
        {
            if (StateMachine.Velocity.y < 0)
            {
                StateMachine.ChangeState(PlayerStateType.Falling);
            }
            yield return MyWaitForUpdate.Get();
        }
        if (StateMachine.InputDir.x != 0)
            StateMachine.ChangeState(PlayerStateType.Run);
        else
            StateMachine.ChangeState(PlayerStateType.Idle);

    }
}
