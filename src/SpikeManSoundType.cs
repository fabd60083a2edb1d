/// <summary>
/// Sound cues for the spike enemy; Attack is the only one.
/// </summary>
public enum SpikeManSoundType
{
    Attack,
}
