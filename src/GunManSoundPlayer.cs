/*
 * Gun-man sound player: Start hands the profile and its MaxDistance to the base initialiser, and
 * entries are lazily projected from the profile's gun-man array into type-to-event pairs.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GunManSoundPlayer : SFXEmitter<GunManSoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<GunManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.gunManSoundInfos
            .Select(info => new KeyValuePair<GunManSoundType, EventReference>(info.gunManSoundType, info.eventReference));
    }

}
