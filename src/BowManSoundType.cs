/// <summary>
/// Sounds of the bowman, as keys of its sound profile.
/// </summary>
public enum BowManSoundType
{
}
