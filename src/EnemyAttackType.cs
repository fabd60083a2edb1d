/// <summary>
/// How an enemy attack is made; EnumExtensions.GetAttackPatternType maps each to its pattern.
/// </summary>
public enum EnemyAttackType
{
    Melee,
    Range,
    Throw,
    Ray,
}
