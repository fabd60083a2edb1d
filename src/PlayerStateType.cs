/// <summary>
/// Player states numbered 0 to 22 in declaration order, with None set apart at 100.
/// </summary>
public enum PlayerStateType
{
    Idle,
    RunReady,
    Run,
    AirJump,
    Attack,
    Throw,
    Dash,
    DashAttack,
    MultiThrow,
    Sit,
    Climb,
    ShurikenDash,
    Hit,
    Falling,
    Jump,
    Landing,
    RunBraking,
    JumpAttack,
    Dead,
    Spawn,
    Refund,
    StrongAttack,
    GetReward,

    None = 100
}
