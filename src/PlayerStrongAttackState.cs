/*
 * State wrapper that forwards Enter, Update, Exit and gizmo drawing to one
 * PlayerStrongAttackPattern, which does the work and picks the next state.
 */
using System.Collections;

public class PlayerStrongAttackState : PlayerState
{
    private PlayerStrongAttackPattern strongAttackPattern = new PlayerStrongAttackPattern();
    
    public override void Enter()
    {
        base.Enter();
        strongAttackPattern.Enter(StateMachine, this);
    }

    public override IEnumerator Update()
    {
        // The state's update lasts exactly as long as the pattern's coroutine.
        yield return strongAttackPattern.CheckPattern(StateMachine, this);
    }

    public override void Exit()
    {
        base.Exit();
        strongAttackPattern.Exit(StateMachine, this);
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        strongAttackPattern.DrawOnGizmos(StateMachine, this);
    }
}
