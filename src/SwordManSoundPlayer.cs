/*
 * Sword-man sound player: Start hands the profile and its MaxDistance to the base initialiser, and
 * entries are lazily projected from the profile's sword-man array into type-to-event pairs.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SwordManSoundPlayer : SFXEmitter<SwordManSoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<SwordManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.swordManSoundInfos
            .Select(info => new KeyValuePair<SwordManSoundType, EventReference>(info.swordManSoundType, info.eventReference));
    }
}
