/// <summary>
/// Sounds of the gunman, as keys of its sound profile.
/// </summary>
public enum GunManSoundType
{
}
