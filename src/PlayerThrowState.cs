/*
 * Single-throw state. Enter runs the throw pattern, and Update waits for the animation to end,
 * then goes to Climb with OnClimbThrow set if the player touches a wall or ceiling, or to Idle
 * otherwise.
 */
using System.Collections;
using UnityEngine;

public class PlayerThrowState : PlayerState
{
    public PlayerThrowPattern ThrowPattern { get; set; } = new PlayerThrowPattern();

    public override void Enter()
    {
        base.Enter();
        ThrowPattern.Enter(StateMachine, this);
    }

    public override IEnumerator Update()
    {
        yield return CheckAnimationEnd();
        if (StateMachine.Collision2D.CollisionInfo.climbingCeil || 
            StateMachine.Collision2D.CollisionInfo.climbingWall)
        {
            StateMachine.OnClimbThrow = true;
            StateMachine.ChangeState(PlayerStateType.Climb);
            yield break;
        }
        StateMachine.ChangeState(PlayerStateType.Idle);
    }
}
