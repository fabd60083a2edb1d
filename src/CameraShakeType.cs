/// <summary>
/// The impulse sources of CameraShakeManager, one per kind of shake.
/// </summary>
public enum CameraShakeType
{
    Damaged,
    Attack,
    StrongAttack,
    ShurikenDash,
    ShurikenDashDie,
    ShurikenStack1,
    ShurikenStack2,
    ShurikenStack3,
    DoorBreak,
    CashPack,
    MovingPlatformTrigger,
}
