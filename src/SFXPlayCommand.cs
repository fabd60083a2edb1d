/*
 * Plays the SFX named by sfxName through FmodSfxPool, passing the GameManager's transform and the
 * pool's Timeline sound profile.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SFXPlayCommand", menuName = "ScriptableObj/Timeline/Commands/SFXPlayCommand", order = 1)]
public class SFXPlayCommand : Command
{
    public string sfxName;
    
    public override void Execute<T>(T type)
    {
        Singleton<FmodSfxPool>.Instance.PlaySound(sfxName, Singleton<GameManager>.Instance.transform,
            Singleton<FmodSfxPool>.Instance.SoundProfile.Timeline);
    }
}
