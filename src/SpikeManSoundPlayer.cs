/*
 * Spike-man sound player: Start hands the profile and its MaxDistance to the base initialiser, and
 * entries are lazily projected from the profile's spike-man array.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;

public class SpikeManSoundPlayer : SFXEmitter<SpikeManSoundType, EnemySoundProfile>
{
    
    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<SpikeManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.spikeManSoundInfos
            .Select(info => new KeyValuePair<SpikeManSoundType, EventReference>(info.spikeManSoundType, info.eventReference));
    }
}
