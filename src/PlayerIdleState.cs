using System.Collections;
using UnityEngine;
using VelvaBex.Player.Animation;

/// <summary>
/// Idle stays until ground is lost or horizontal input arrives with no wall touching in that direction.
/// </summary>
public class PlayerIdleState : PlayerGroundState
{
    public override void Enter()
    {
        base.Enter();
        StateMachine.Animator.SetBool(GetAnimationParameter.IsRun, false);
    }

    public override IEnumerator Update()
    {

        while(true)
        {
            if (!CheckGround())
                yield break;

            // Input toward a touching wall keeps Idle, so the player does not run in place.
            if (StateMachine.InputDir.x != 0 && !(StateMachine.InputDir.x > 0 ? StateMachine.Collision2D.CollisionInfo.right : StateMachine.Collision2D.CollisionInfo.left))
            {
                StateMachine.ChangeState(PlayerStateType.RunReady);
                yield break;
            }

            StateMachine.ChangeAnimation(GetAnimationParameter.Idle, true);
            yield return MyWaitForUpdate.Get();
        }
    }
}
