/*
 * Player sound player: Start runs Init on its Profile, and GetSoundEntries turns each
 * PlayerSoundInfo into a type-and-event pair.
 */
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerInGameSoundPlayer : SFXEmitter<PlayerSoundType, PlayerSoundProfile>
{
    protected override void Start()
    {
        Init(Profile, Profile.MaxDistance);
    }

    protected override IEnumerable<KeyValuePair<PlayerSoundType, EventReference>> GetSoundEntries(PlayerSoundProfile profile)
    {
        // The first entry per type wins in Init.
        return profile.playerSoundInfos.Select(info => new KeyValuePair<PlayerSoundType, EventReference>(info.playerSoundType, info.eventReference));
    }
}
