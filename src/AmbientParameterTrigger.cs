/*
 * After the base trigger's entry handling runs, pushes the inspector-set name-to-value pairs onto
 * the ambient event through BGMManager.ChangeAmbientParameter.
 */
using UnityEngine;
using VelvaBex.SerializableDictionary;

public class AmbientParameterTrigger : Trigger
{
    public SerializableDictionary<string, float> parameters = new();
    
    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        
        var bgmManager = Singleton<BGMManager>.Instance;
        
        bgmManager.ChangeAmbientParameter(parameters);
    }
}
