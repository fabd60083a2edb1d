/*
 * Sound info whose SoundType is its GunManSoundType value.
 */
using System;

[Serializable]
public class GunManSoundInfo : BaseSoundInfo
{
    public GunManSoundType gunManSoundType;
    public override Enum SoundType => gunManSoundType;
}
