using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Clip asset that gives a new SpriteAnimationBehaviour its serialized SpriteAnimationData and a
/// renderer. timelineClip and SpriteRenderer are not serialized; SpriteAnimationTrack fills them in
/// on each clip when it builds its mixer, and the mixer needs the TimelineClip to read the clip
/// start.
/// </summary>
public class SpriteAnimationClip : PlayableAsset, ITimelineClipAsset
{
    [SerializeField]
    private SpriteAnimationData spriteAnimationData = new SpriteAnimationData();

    public TimelineClip timelineClip { get; set; }

    public SpriteRenderer SpriteRenderer { get; set; }

    public ClipCaps clipCaps
    {
        get { return ClipCaps.Blending; }
    }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<SpriteAnimationBehaviour>.Create(graph);
        var behaviour = playable.GetBehaviour();
        
        // The offset is reset on every build, so a fresh graph starts the animation at the clip
        // start. The same data instance is handed to the behaviour, so the mixer's later offset
        // changes land on this object.
        spriteAnimationData.clip = timelineClip;
        spriteAnimationData.TimelineOffset = 0;
        behaviour.SpriteAnimationData = spriteAnimationData;
        
        behaviour.SpriteRenderer = SpriteRenderer;
        return playable;
    }
}
