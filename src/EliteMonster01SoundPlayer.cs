/*
 * Sound emitter for an elite monster. Start initializes it from Profile with the profile's
 * MaxDistance. The sound table pairs each entry in Profile.eliteMonsterSoundInfos with that
 * entry's event reference.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;

public class EliteMonster01SoundPlayer : SFXEmitter<EliteMonsterSoundType, EnemySoundProfile>
{
    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<EliteMonsterSoundType, EventReference>> GetSoundEntries(
        EnemySoundProfile profile)
    {
        return Profile.eliteMonsterSoundInfos.Select(info => new KeyValuePair<EliteMonsterSoundType,EventReference>(info.eliteMonsterSoundType, info.eventReference));
    }
}
