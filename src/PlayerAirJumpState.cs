/*
 * Starting the air jump plays the air-jump animation, a double-jump effect and a sound, and the
 * state switches to falling once that animation finishes.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerAirJumpState : PlayerState
{
    public override void Enter()
    {
        base.Enter();
        StateMachine.ChangeAnimation(GetAnimationParameter.AirJump, false);
        StateMachine.CreateEffect("Eff_Player_DoubleJump");
        Singleton<FmodSfxPool>.Instance.PlaySound("JumpDouble", StateMachine.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);
    }

    public override void HandleInput()
    {
        base.HandleInput();
        // Each handled input repeats the animation call made in Enter.
        StateMachine.ChangeAnimation(GetAnimationParameter.AirJump, false);
    }

    public override IEnumerator Update()
    {
        yield return CheckAnimationEnd();
        StateMachine.ChangeState(PlayerStateType.Falling);
    }
}
