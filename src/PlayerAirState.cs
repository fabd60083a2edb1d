/*
 * Clears the animator's landing flag each time the airborne state is entered.
 */
using VelvaBex.Player.Animation;
using UnityEngine;
using UnityEngine.Timeline;

public class PlayerAirState : PlayerState
{
    public override void Enter()
    {
        base.Enter();
        StateMachine.Animator.SetBool(GetAnimationParameter.IsLand, false);
    }
    
}
