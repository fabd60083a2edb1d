/*
 * Sound info whose SoundType is its SwordManSoundType value.
 */
using System;

[Serializable]
public class SwordManSoundInfo : BaseSoundInfo
{
    public SwordManSoundType swordManSoundType;
    public override Enum SoundType => swordManSoundType;
}
