/*
 * Timeline clip asset that creates a bare CinemachineSwitchCameraPlayableBehaviour for each clip,
 * passing it no data and exposing no clip capabilities.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class CinemachineSwitchCameraClipAsset : PlayableAsset, ITimelineClipAsset
{
    public ClipCaps clipCaps => ClipCaps.None;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        return ScriptPlayable<CinemachineSwitchCameraPlayableBehaviour>.Create(graph);
    }
}
