/// <summary>
/// Sound cues for the rifle enemy, covering combat, damage and fleeing.
/// </summary>
public enum rifleManSoundType
{
    Shot,
    Reload,
    Kick,
    Damaged,
    Die,
    Runaway
}
