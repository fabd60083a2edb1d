/// <summary>
/// The states of the common enemies; EnumExtensions.GetStateType maps each to its class.
/// </summary>
public enum EnemyStateType
{
    Idle,
    Check,
    Chase,
    Attack,
    AttackReady,
    AttackConfirm,
    AttackPost,
    AttackCancel,
    Hit,
    Die,
    BackStep,
    RunAway,
    Alarm,
    AlarmAction,
    LeashBack,
    Defence,
    Retarget,
}
