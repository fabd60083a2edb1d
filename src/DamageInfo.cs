/// <summary>
/// One change of health: a positive Amount is damage, a negative one heals. Passed by reference,
/// so whoever accepts it may change it on the way.
/// </summary>
public class DamageInfo
{
    public float Amount;
    public InGameEntity Source;
    public AttackType AttackType;
    /// <summary>
    /// Null when the hit pushes nothing back.
    /// </summary>
    public KnockbackInfo KnockbackInfo;
    /// <summary>
    /// Which step of a combo or which weak point the hit came from.
    /// </summary>
    public int Index;
    /// <summary>
    /// Direction of the hit in degrees, for effects.
    /// </summary>
    public float Angle;
}
