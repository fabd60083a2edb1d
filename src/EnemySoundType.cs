/// <summary>
/// Sounds of the common enemy, as keys of its sound profile.
/// </summary>
public enum EnemySoundType
{
}
