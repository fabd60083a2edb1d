/// <summary>
/// Sounds of the bomb man, as keys of its sound profile.
/// </summary>
public enum BoomManSoundType
{
}
