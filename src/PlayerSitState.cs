/*
 * Holds a sitting pose while the collision type stays Sit, and plays the sit-finish clip once it
 * changes. Losing ground leads to Falling, horizontal input after standing leads to RunReady, and
 * a finished sit-finish clip leads to Idle. Enter records the collider's size and offset.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerSitState : PlayerGroundState
{
    Vector2 initSize;
    Vector2 initOffset;

    public override void Enter()
    {
        base.Enter();
        initSize = StateMachine.Collision2D.ColliderSize;
        initOffset = StateMachine.Collision2D.Collider2D.offset;
        StateMachine.ChangeAnimation(GetAnimationParameter.Sit, true);
    }

    public override void Exit()
    {
        base.Exit();
    }

    public override IEnumerator Update()
    {
        while (true)
        {
            if (!CheckGround())
                yield break;

            // Any collision type other than Sit means standing up; input skips the finish clip and
            // goes straight to RunReady.
            if (StateMachine.Collision2D.CollisionType != PlayerCollisionType.Sit)
            {
                if (StateMachine.inputController.InputX != 0)
                {
                    StateMachine.ChangeState(PlayerStateType.RunReady);
                    yield break;
                }

                StateMachine.ChangeAnimation(GetAnimationParameter.SitFinish, true);
                // The end check reads the animator right after SitFinish is requested, in the same
                // update.
                if (StateMachine.CheckAnimationEnd())
                {
                    StateMachine.ChangeState(PlayerStateType.Idle);
                    yield break;
                }

            }
            else
            {
                StateMachine.ChangeAnimation(GetAnimationParameter.Sit, true);
            }

            yield return MyWaitForUpdate.Get();
        }
    }
}
