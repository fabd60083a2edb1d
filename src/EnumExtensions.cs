/*
 * Maps enum values to the classes that implement them, so state machines can build their states
 * and enemies can pick attack patterns from serialized enum lists. Both methods take the base Enum
 * and switch first on its runtime enum type, then on the value. Any enum type or value not listed
 * gives null rather than throwing, so callers must check the result before creating an instance.
 * Adding a new state or pattern means adding its enum value and a matching arm here; otherwise the
 * value is silently ignored.
 */
using System;
using JetBrains.Annotations;

public static class EnumExtensions
{
    /// <summary>
    /// The runtime type picks the table. For example, a boxed PlayerStateType.Dash gives
    /// typeof(PlayerDashState), while EnemyStateType.Idle gives Enemy.State.IdleState, even though
    /// both enums have members with similar names. The result can be null, so a caller that creates
    /// the state must check it first.
    /// </summary>
    [CanBeNull]
    public static Type GetStateType(this Enum value)
    {
        return value switch
        {
            PlayerStateType playerStateType => playerStateType switch
            {
                PlayerStateType.Idle => typeof(PlayerIdleState),
                PlayerStateType.RunReady => typeof(PlayerRunReadyState),
                PlayerStateType.Run => typeof(PlayerRunState),
                PlayerStateType.AirJump => typeof(PlayerAirJumpState),
                PlayerStateType.Attack => typeof(PlayerAttackState),
                PlayerStateType.Throw => typeof(PlayerThrowState),
                PlayerStateType.Dash => typeof(PlayerDashState),
                PlayerStateType.DashAttack => typeof(PlayerDashAttackState),
                PlayerStateType.MultiThrow => typeof(PlayerMultiThrowState),
                PlayerStateType.Sit => typeof(PlayerSitState),
                PlayerStateType.Climb => typeof(PlayerClimbState),
                PlayerStateType.ShurikenDash => typeof(PlayerShurikenDashState),
                PlayerStateType.Hit => typeof(PlayerHitState),
                PlayerStateType.Falling => typeof(PlayerFallingState),
                PlayerStateType.Jump => typeof(PlayerJumpState),
                PlayerStateType.Landing => typeof(PlayerLandingState),
                PlayerStateType.RunBraking => typeof(PlayerRunBrakingState),
                PlayerStateType.JumpAttack => typeof(PlayerJumpAttackState),
                PlayerStateType.Dead => typeof(PlayerDeadState),
                PlayerStateType.Spawn => typeof(PlayerSpawnState),
                PlayerStateType.Refund => typeof(PlayerRefundState),
                PlayerStateType.StrongAttack => typeof(PlayerStrongAttackState),
                PlayerStateType.GetReward => typeof(PlayerGetRewardState),
                _ => null
            },
            EnemyStateType enemyStateType => enemyStateType switch
            {
                EnemyStateType.Idle => typeof(Enemy.State.IdleState),
                EnemyStateType.Check => typeof(Enemy.State.CheckState),
                EnemyStateType.Chase => typeof(Enemy.State.ChaseState),
                EnemyStateType.Attack => typeof(Enemy.State.AttackState),
                EnemyStateType.AttackReady => typeof(Enemy.State.AttackReadyState),
                EnemyStateType.AttackConfirm => typeof(Enemy.State.AttackConfirmState),
                EnemyStateType.AttackPost => typeof(Enemy.State.AttackPostState),
                EnemyStateType.Hit => typeof(Enemy.State.HitState),
                EnemyStateType.Die => typeof(Enemy.State.DieState),
                EnemyStateType.BackStep => typeof(Enemy.State.BackStepState),
                EnemyStateType.RunAway => typeof(Enemy.State.RunAwayState),
                EnemyStateType.Alarm => typeof(Enemy.State.AlarmState),
                EnemyStateType.AlarmAction => typeof(Enemy.State.AlarmActionState),
                EnemyStateType.LeashBack => typeof(Enemy.State.LeashBackState),
                EnemyStateType.Defence => typeof(Enemy.State.DefenceState),
                EnemyStateType.Retarget => typeof(Enemy.State.RetargetState),
                EnemyStateType.AttackCancel => typeof(Enemy.State.AttackCancelState),
                _ => null
            },
            _ => null
    };
    }
    /// <summary>
    /// Accepts either an EnemyAttackType or an EnemyType and maps both onto the same four pattern
    /// classes. EnemyType.Rifle and EnemyAttackType.Ray both give EnemyRayAttackPattern. Any other
    /// enum type, or any unlisted value, gives null.
    /// </summary>
    [CanBeNull]
    public static Type GetAttackPatternType(this Enum value)
    {
        return value switch
        {
            EnemyAttackType enemyStateType => enemyStateType switch
            {
                EnemyAttackType.Melee => typeof(Enemy.State.EnemyMeleePattern),
                EnemyAttackType.Range => typeof(Enemy.State.EnemyRangePattern),
                EnemyAttackType.Throw => typeof(Enemy.State.EnemyThrowPattern),
                EnemyAttackType.Ray => typeof(Enemy.State.EnemyRayAttackPattern),
                _ => null
            },
            EnemyType skillLevelStateType => skillLevelStateType switch
            {
                EnemyType.Melee => typeof(Enemy.State.EnemyMeleePattern),
                EnemyType.Range => typeof(Enemy.State.EnemyRangePattern),
                EnemyType.Throw => typeof(Enemy.State.EnemyThrowPattern),
                EnemyType.Rifle => typeof(Enemy.State.EnemyRayAttackPattern),
                _ => null
            },
            _ => null
        };
    }
    
    
    
    
}
