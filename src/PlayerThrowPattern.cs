/*
 * Throws one shuriken toward the state machine's throw direction. It picks a throw animation by
 * ceiling or wall contact, computes a throw angle and a face-relative angle for the animator,
 * spawns the shuriken, plays the throw sound and effect, and turns the player toward the throw.
 * PlayerThrowState calls it once, and PlayerMultiThrowState calls it once per buffered throw.
 */
using VelvaBex.RunTime;
using VelvaBex.Player.Animation;
using FMODUnity;
using UnityEngine;

public class PlayerThrowPattern : PlayerPattern
{
    protected Vector3 mouseDirection;
    protected float throwAngle;
    protected float flipAngle;
    
    public override void Enter(PlayerStateMachine stateMachine, PlayerState state)
    {
        base.Enter(stateMachine, state);
        // In the air, Airing is called with the profile's shuriken airing distance before the
        // throw.
        if (stateMachine.CheckPhysicsFlag(PlayerPhysicsFlags.Air))
        {
            stateMachine.Airing(stateMachine.combatProfile.ShurikenAiringDistance);
        }
        
        OnStartAnimation(stateMachine);
       
        mouseDirection = stateMachine.GetThrowDirection();
        throwAngle = Math.GetDegAngle(mouseDirection, 1);
        // flipAngle is measured against the facing direction and clamped to the range -180 to 180.
        flipAngle = Math.GetDegAngle(mouseDirection, state.GetFaceDirection());
        flipAngle = Mathf.Clamp(flipAngle, -180, 180);
        
        stateMachine.CreateShuriken(throwAngle);
        stateMachine.Animator.SetFloat(GetAnimationParameter.ThrowDirection, throwAngle);
        stateMachine.Animator.SetFloat(GetAnimationParameter.RunThrowDirection, flipAngle);
        
        Singleton<FmodSfxPool>.Instance.PlaySound("ShurikenThrow", stateMachine.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Player);

        // Zero vertical velocity picks the standing effect; any other value picks the jumping one.
        string effectName = stateMachine.Velocity.y == 0 ? "Eff_Player_StandThrow" : "Eff_Player_JumpThrow";
        stateMachine.CreateEffect(effectName, throwAngle);

        // Facing is left unchanged when the previous state was Climb.
        if (stateMachine.GetPreviousState() != stateMachine.GetState(PlayerStateType.Climb))
        {
            stateMachine.Flip(mouseDirection.x);
        }

    }

    /// <summary>
    /// Virtual, so a subclass can pick other animations. Ceiling contact is checked before wall
    /// contact.
    /// </summary>
    protected virtual void OnStartAnimation(PlayerStateMachine stateMachine)
    {
        if (stateMachine.Collision2D.CollisionInfo.climbingCeil)
        {
            stateMachine.ChangeAnimation(GetAnimationParameter.CeilingThrow);
        }
        else if (stateMachine.Collision2D.CollisionInfo.climbingWall)
        {
            stateMachine.ChangeAnimation(GetAnimationParameter.WallThrow);
        }
        else
        {
            stateMachine.ChangeAnimation(GetAnimationParameter.Throw);
        }
    }
}
