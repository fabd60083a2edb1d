/*
 * Rifle-man sound player: Start passes the profile and its MaxDistance to the base initialiser,
 * and entries are lazily projected from the profile's human gun-man array.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HumanGunManEnemyPlayer : SFXEmitter<rifleManSoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<rifleManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.humanGunManSoundInfos
            .Select(info => new KeyValuePair<rifleManSoundType, EventReference>(info.rifleManSoundType, info.eventReference));
    }
}

/// <summary>
/// Profile entry tagged with a rifle-man sound type, exposed through SoundType.
/// </summary>
[Serializable]
public class HumanGunManSoundInfo : BaseSoundInfo
{
    public rifleManSoundType rifleManSoundType;

    public override Enum SoundType => rifleManSoundType;
}
