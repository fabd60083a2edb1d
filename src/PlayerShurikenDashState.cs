/*
 * Freezes the camera for the combat profile's stop time, then runs the shuriken dash pattern.
 * Afterward it moves to Climb if a climbing wall is touched, or to Idle otherwise. Health changes
 * are refused throughout, and leaving restarts the throw cooldown.
 */
using System.Collections;
using VelvaBex.Player.Animation;
public class PlayerShurikenDashState : PlayerState
{
    public PlayerShurikenDashPatter ShurikenDashPattern { get; set; } = new PlayerShurikenDashPatter();
    public override void Enter()
    {
        base.Enter();
        // The camera stop is requested before the teleport in the pattern's Enter.
        StateMachine.CameraStop(StateMachine.combatProfile.ShurikenDashCamStopTime);
        ShurikenDashPattern.Enter(StateMachine, this);

    }

    public override IEnumerator Update()
    {
        yield return ShurikenDashPattern.CheckPattern(StateMachine, this);
        if (StateMachine.Collision2D.CollisionInfo.climbingWall)
            StateMachine.ChangeState(PlayerStateType.Climb);
        else
            StateMachine.ChangeState(PlayerStateType.Idle);
    }
    public override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        return false;
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.ThrowShurikenCoolTime = StateMachine.combatProfile.ThrowShurikenCoolTime;
    }
}
