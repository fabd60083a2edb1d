/*
 * Clip asset that passes its serialized state name to a new PlayerStateInjectionPlayableBehaviour
 * when the graph is built; the behaviour performs the injection. It exposes no clip capabilities.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class PlayerStateInjectionClipAsset : PlayableAsset, ITimelineClipAsset
{
    [SerializeField] private string stateName;
    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var scriptPlayable = ScriptPlayable<PlayerStateInjectionPlayableBehaviour>.Create(graph);
        var behaviour = scriptPlayable.GetBehaviour();

        behaviour.StateName = stateName;
        
        return scriptPlayable;
    }

    public ClipCaps clipCaps => ClipCaps.None;
}
