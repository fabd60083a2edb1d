/*
 * On entry, pushes the serialized name-to-value pairs onto the reverb event through BGMManager;
 * unlisted parameters keep their values.
 */
using UnityEngine;
using VelvaBex.SerializableDictionary;

public class ReverbParameterTrigger : Trigger
{
    [SerializeField] private SerializableDictionary<string, float> parameters;
    
    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        
        var reverbManager = Singleton<BGMManager>.Instance;
        reverbManager.ChangeReverbParameter(parameters);
    }
}
