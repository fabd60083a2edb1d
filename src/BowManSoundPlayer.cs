/*
 * Bow-man sound player: Start hands the profile and its MaxDistance to the base initialiser, and
 * entries become type-to-event pairs from the profile's bow-man array.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;

public class BowManSoundPlayer : SFXEmitter<BowManSoundType, EnemySoundProfile>
{

    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<BowManSoundType, EventReference>> GetSoundEntries(EnemySoundProfile profile)
    {
        return Profile.bowManSoundInfos
            .Select(info => new KeyValuePair<BowManSoundType, EventReference>(info.bowManSoundType, info.eventReference));
    }
}
