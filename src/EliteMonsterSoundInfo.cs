/*
 * Profile entry tagged with an elite-monster sound type, exposed through SoundType.
 */
using FMODUnity;
using UnityEngine;
using System;
[Serializable]
public class EliteMonsterSoundInfo : BaseSoundInfo
{
    public EliteMonsterSoundType eliteMonsterSoundType;

    public override Enum SoundType => eliteMonsterSoundType;
}
