/// <summary>
/// The fighting style of an enemy profile; EnumExtensions.GetAttackPatternType maps each to its
/// attack pattern.
/// </summary>
public enum EnemyType
{
    Melee,
    Range,
    Throw,
    Rifle,
}
