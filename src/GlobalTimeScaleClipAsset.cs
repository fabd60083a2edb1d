/*
 * Timeline clip asset that copies its serialized start and end scales into a new
 * GlobalTimeScaleBehaviour each time the graph is built; both default to 1, which leaves the time
 * scale unchanged.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class GlobalTimeScaleClipAsset : PlayableAsset, ITimelineClipAsset
{
    [SerializeField] float startScale = 1f;
    [SerializeField] float endScale = 1f;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<GlobalTimeScaleBehaviour>.Create(graph);
        var behaviour = playable.GetBehaviour();

        behaviour.StartScale = startScale;
        behaviour.EndScale = endScale;

        return playable;
    }

    public ClipCaps clipCaps => ClipCaps.None;
}
