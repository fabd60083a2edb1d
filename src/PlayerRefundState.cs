/*
 * Stores the player's run-time data on Enter, switches to Idle on its first update, and re-enables
 * input on Exit.
 */
using System.Collections;

public class PlayerRefundState : PlayerState
{
    private PlayerRunTimeData data;

    public override void Enter()
    {
        base.Enter();

        data = StateMachine.PlayerRunTimeData;
    }

    public override IEnumerator Update()
    {
        StateMachine.ChangeState(PlayerStateType.Idle);
        yield break;
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.inputController.SetInputable(true);
    }
}
