/*
 * Player for the profile's common enemy entries: Start hands the profile and its MaxDistance to
 * the base initialiser, and GetSoundEntries lazily projects those entries into type-to-event
 * pairs.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CommonEnemySoundPlayer : SFXEmitter<EnemySoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<EnemySoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.commonEnemySoundInfos
            .Select(info => new KeyValuePair<EnemySoundType, EventReference>(info.commonEnemySoundType, info.eventReference));
    }
}
