/*
 * Builds a boom-man sound player that feeds the base emitter type-to-event pairs made from the
 * profile's boom-man entries.
 */
using FMODUnity;
using System;
using System.Collections.Generic;

public class BoomManSoundPlayer : SFXEmitter<BoomManSoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<BoomManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        List<KeyValuePair<BoomManSoundType, EventReference>> soundSet = new List<KeyValuePair<BoomManSoundType, EventReference>>();

        // Copies every entry eagerly, in array order, into a new list.
        foreach (var item in profile.boomManSoundInfos)
        {
            soundSet.Add(new KeyValuePair<BoomManSoundType, EventReference>(item.boomManSoundType, item.eventReference));
        }

        return soundSet;
    }
}

/// <summary>
/// Profile entry tagged with a boom-man sound type, which generic code reads through SoundType.
/// </summary>
[Serializable]
public class BoomManSoundInfo : BaseSoundInfo
{
    public BoomManSoundType boomManSoundType; // 자폭병 타입

    public override Enum SoundType => boomManSoundType;
}
