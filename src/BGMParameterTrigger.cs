/*
 * On entry, asks BGMManager to switch to the Emitter event, or keep it if it is already playing,
 * and to apply these parameters. An unset Emitter reference changes nothing.
 */
using UnityEngine;
using FMODUnity;
using VelvaBex.SerializableDictionary;

public class BGMParameterTrigger : Trigger
{
    public EventReference Emitter;
    public SerializableDictionary<string, float> parameters = new();
    
    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);

        var bgmManager = Singleton<BGMManager>.Instance;
        bgmManager.ChangeBGMEvent(Emitter, parameters);
    }
}
