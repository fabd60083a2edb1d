/*
 * Wraps PlayerJumpAttackPattern as a state, forwarding Enter, Update and Exit to it; the pattern's
 * Exit runs after the base Exit has stopped the update coroutine.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class PlayerJumpAttackState : PlayerState
{
    private PlayerJumpAttackPattern jumpAttackPattern = new PlayerJumpAttackPattern();

    public override void Enter()
    {
        base.Enter();
        jumpAttackPattern.Enter(StateMachine, this);
    }

    public override IEnumerator Update()
    {
        yield return jumpAttackPattern.CheckPattern(StateMachine, this);
    }

    public override void Exit()
    {
        base.Exit();
        jumpAttackPattern.Exit(StateMachine, this);
    }

}
