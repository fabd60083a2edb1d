/*
 * Sound info whose SoundType is its BowManSoundType value.
 */
using System;

[Serializable]
public class BowManSoundInfo : BaseSoundInfo
{
    public BowManSoundType bowManSoundType;
    public override Enum SoundType => bowManSoundType;
}
