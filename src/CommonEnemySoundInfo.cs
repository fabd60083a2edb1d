/*
 * Sound info whose SoundType is its EnemySoundType value.
 */
using System;

[Serializable]
public class CommonEnemySoundInfo : BaseSoundInfo
{
    public EnemySoundType commonEnemySoundType;
    public override Enum SoundType => commonEnemySoundType;
}
