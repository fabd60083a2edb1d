/*
 * Plays the braking clip with IsRun cleared. While the clip plays, losing ground hands off to
 * Falling, and horizontal input with no wall on either side resumes Run. When the clip ends, the
 * player settles into Idle.
 */
using System.Collections;
using VelvaBex.Player.Animation;

public class PlayerRunBrakingState : PlayerGroundState
{
    public override void Enter()
    {
        base.Enter();
        StateMachine.ChangeAnimation(GetAnimationParameter.MoveBraking, false);
        StateMachine.Animator.SetBool(GetAnimationParameter.IsRun, false);
    }

    public override IEnumerator Update()
    {
        while (!StateMachine.CheckAnimationEnd())
        {
            if (!CheckGround())
                yield break;

            if (StateMachine.inputController.InputX != 0 && !StateMachine.Collision2D.CollisionInfo.right && !StateMachine.Collision2D.CollisionInfo.left)
            {
                StateMachine.ChangeState(PlayerStateType.Run);
                yield break;
            }

            yield return MyWaitForUpdate.Get();
        }
        
        StateMachine.ChangeState(PlayerStateType.Idle);
    }
}
