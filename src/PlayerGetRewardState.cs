/*
 * Locks input and plays the reward clip, returns to Idle once the clip ends, and unlocks input
 * again in Exit.
 */
using System.Collections;
using VelvaBex.Player.Animation;

public class PlayerGetRewardState : PlayerState
{
    private PlayerState previous;

    public override void Enter()
    {
        base.Enter();
        StateMachine.inputController.SetInputable(false);
        StateMachine.ChangeAnimation(GetAnimationParameter.GetReward, false);
    }

    public override IEnumerator Update()
    {
        yield return CheckAnimationEnd();
        StateMachine.ChangeState(PlayerStateType.Idle);
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.inputController.SetInputable(true);
    }
}
