/*
 * Replaces the custom blend settings on the main camera's CinemachineBrain when executed. It looks
 * up the timeline provider registered as "MainCamera", takes its "CinemachineBrain" binding and
 * assigns the serialized blender settings. A missing provider, a missing binding or a component of
 * another type makes the call do nothing.
 */
using Cinemachine;
using UnityEngine;

[CreateAssetMenu(fileName = "CameraBindingCommand", menuName = "ScriptableObj/Timeline/Commands/CameraBindingCommand", order = 5)]
public class CameraBindingCommand : Command
{
    [SerializeField] private CinemachineBlenderSettings blenderSettings;
    
    public override void Execute<T>(T player)
    {
        var provider = Singleton<GameManager>.Instance.DataManager;
        
        if (provider.GetTimelineProvider("MainCamera", out var timelineProvider))
        {
            if (timelineProvider.Bindings.TryGetValue("CinemachineBrain", out var component))
            {
                if (component is CinemachineBrain brain)
                    brain.m_CustomBlends = blenderSettings;
            }
        }
    }
}
