/// <summary>
/// Sounds of the elite boss, as keys of its sound profile.
/// </summary>
public enum EliteMonsterSoundType
{
}
