using System.Collections.Generic;

/// <summary>
/// What each player state and each collision type means to the rest of the player code:
/// PlayerStateMachine.CheckStateFlag reads the current state's flags and CheckPhysicsFlag the
/// current collision type's. A type missing from a map has no flags.
/// </summary>
public static class PlayerFlags
{
    /// <summary>
    /// AllIgnore marks states that run to their own end: the collision check does not move the
    /// player out of them and jump, dash, throw and shuriken dash input is ignored.
    /// </summary>
    public static readonly Dictionary<PlayerStateType, PlayerStateFlags> PlayerStateFlagsMap = new Dictionary<PlayerStateType, PlayerStateFlags>
    {
        { PlayerStateType.Idle, PlayerStateFlags.Idle },
        { PlayerStateType.RunReady, PlayerStateFlags.RunReady },
        { PlayerStateType.Run, PlayerStateFlags.Run },
        { PlayerStateType.AirJump, PlayerStateFlags.AirJump },
        { PlayerStateType.Attack, PlayerStateFlags.Attack },
        { PlayerStateType.StrongAttack, PlayerStateFlags.Attack },
        { PlayerStateType.JumpAttack, PlayerStateFlags.JumpAttack },
        { PlayerStateType.Throw, PlayerStateFlags.Throw },
        { PlayerStateType.MultiThrow, PlayerStateFlags.Throw },
        { PlayerStateType.Dash, PlayerStateFlags.Dash },
        { PlayerStateType.DashAttack, PlayerStateFlags.DashAttack | PlayerStateFlags.Attack },
        { PlayerStateType.Sit, PlayerStateFlags.Sit },
        { PlayerStateType.Climb, PlayerStateFlags.Climb },
        { PlayerStateType.ShurikenDash, PlayerStateFlags.ShurikenDash | PlayerStateFlags.AllIgnore },
        { PlayerStateType.Hit, PlayerStateFlags.Hit },
        { PlayerStateType.Falling, PlayerStateFlags.Falling },
        { PlayerStateType.Jump, PlayerStateFlags.Jump },
        { PlayerStateType.Landing, PlayerStateFlags.Landing },
        { PlayerStateType.RunBraking, PlayerStateFlags.RunBraking },
        { PlayerStateType.Dead, PlayerStateFlags.Dead | PlayerStateFlags.AllIgnore },
        { PlayerStateType.Spawn, PlayerStateFlags.Spawn | PlayerStateFlags.AllIgnore },
        { PlayerStateType.Refund, PlayerStateFlags.AllIgnore },
        { PlayerStateType.GetReward, PlayerStateFlags.AllIgnore },
    };

    /// <summary>
    /// DirectionMove follows a curve between two points (dash, dash attack, knockback);
    /// GravityDirectionMove does the same under gravity (attack lunges).
    /// </summary>
    public static readonly Dictionary<PlayerCollisionType, PlayerPhysicsFlags> PlayerPhysicsFlagsMap = new Dictionary<PlayerCollisionType, PlayerPhysicsFlags>
    {
        { PlayerCollisionType.Idle, PlayerPhysicsFlags.Ground },
        { PlayerCollisionType.Sit, PlayerPhysicsFlags.Ground },
        { PlayerCollisionType.Jump, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.AirJump, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.Falling, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.ClimbJump, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.UpCornerJump, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.Airing, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.Hit, PlayerPhysicsFlags.Air },
        { PlayerCollisionType.Dash, PlayerPhysicsFlags.DirectionMove },
        { PlayerCollisionType.DashAttack, PlayerPhysicsFlags.DirectionMove },
        { PlayerCollisionType.Attack, PlayerPhysicsFlags.GravityDirectionMove },
    };
}
