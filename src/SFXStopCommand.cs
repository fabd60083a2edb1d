/*
 * Asks FmodSfxPool to return the given FMOD event that is playing on the GameManager's transform.
 */
using FMODUnity;
using UnityEngine;

[CreateAssetMenu]
public class SFXStopCommand : Command
{
    public EventReference sfx;
    
    public override void Execute<T>(T type)
    {
        Singleton<FmodSfxPool>.Instance.SelectedSoundReturn(Singleton<GameManager>.Instance.transform, sfx);
    }
}
