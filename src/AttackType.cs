/// <summary>
/// What kind of hit a DamageInfo is.
/// </summary>
public enum AttackType
{
    CommonAttack,
    StrongAttack,
    Dash,
    ShurikenDash,
    ShurikenDashAttack,
    ShurikenHit,
    ShurikenStuck,
}
