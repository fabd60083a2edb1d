/*
 * Shared base for grounded states. It gives them a ground check that switches to Falling, and a
 * run animation speed scaled by a movement-speed buff.
 */
using System.Collections;
using UnityEngine;

public class PlayerGroundState : PlayerState
{
    public override IEnumerator Update()
    {
        yield break;
    }

    protected bool CheckGround()
    {
        // Only downward motion without ground contact counts as falling; the false result tells
        // callers to stop their loop.
        if (!StateMachine.Collision2D.CollisionInfo.below && StateMachine.Velocity.y < 0)
        {
            StateMachine.ChangeState(PlayerStateType.Falling);
            return false;
        }
        
        return true;
    }

    protected void SetMoveBuffRunAnimationSpeed()
    {
        if (StateMachine.Entity.BuffInfo.MoveSpeed <= 0)
            return;
        
        float moveSpeedWithoutBuff = Mathf.Abs(StateMachine.Velocity.x) == 0 ? 0 : Mathf.Abs(StateMachine.Velocity.x);
        // Animator speed is the buffed speed over the current one: a buff of 3 at velocity x 6
        // gives (3 + 6) / 6 = 1.5.
        float speedValue = (StateMachine.Entity.BuffInfo.MoveSpeed + moveSpeedWithoutBuff) / moveSpeedWithoutBuff;
        StateMachine.Animator.speed = speedValue;
    }
}
