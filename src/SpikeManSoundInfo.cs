/*
 * Sound info whose SoundType is its SpikeManSoundType value.
 */
using System;

[Serializable]
public class SpikeManSoundInfo : BaseSoundInfo
{
    public SpikeManSoundType spikeManSoundType;
    public override Enum SoundType => spikeManSoundType;
}
