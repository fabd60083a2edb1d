/*
 * Object sound player: Start runs Init on its Profile, and GetSoundEntries maps each
 * ObjectSoundInfo to a type-and-event pair.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectSoundPlayer : SFXEmitter<ObjectSoundType, ObjectSoundProfile>
{
    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<ObjectSoundType, EventReference>> GetSoundEntries(ObjectSoundProfile profile)
    {
        // Reads the Profile field, not the profile argument; Init receives Profile, so both are
        // the same object.
        return Profile.objectSoundInfos.Select(info => new KeyValuePair<ObjectSoundType, EventReference>(info.soundType, info.eventReference));
    }
}
