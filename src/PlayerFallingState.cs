/*
 * Plays the falling clip and puts the collision into its airborne mode. It then checks each update
 * for ground contact with vertical velocity at or below SkinWidth before switching to Landing.
 */
using VelvaBex.Player.Animation;
using System.Collections;

public class PlayerFallingState : PlayerAirState
{
    const float SkinWidth = 0.015f;

    public override void Enter()
    {
        StateMachine.ChangeAnimation(GetAnimationParameter.Falling, false);
        StateMachine.Collision2D.Airing();
        base.Enter();
    }
    public override IEnumerator Update()
    {
        // The loop has no exit of its own; it ends only when PlayerState.Exit stops this
        // coroutine.
        while (true)
        {
            if (StateMachine.Collision2D.CollisionInfo.below && StateMachine.Velocity.y <= SkinWidth)
            {
                StateMachine.ChangeState(PlayerStateType.Landing);
            }
            yield return MyWaitForUpdate.Get();
        }
    }
}
