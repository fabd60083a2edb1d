/*
 * Track that binds a SpriteRenderer and whose clips draw frame sequences. When the graph is built,
 * it reads the director's binding for this track and looks for a TimelineModulePlayer on the same
 * GameObject. It stamps each SpriteAnimationClip with its TimelineClip and the bound renderer,
 * then creates a SpriteTrackMixerBehaviour mixer and wires the player's completion event to it.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.94509804f, 0.38431373f, 0.3882353f)]
[TrackClipType(typeof(SpriteAnimationClip))]
[TrackBindingType(typeof(SpriteRenderer))]

public class SpriteAnimationTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        var director = go.GetComponent<PlayableDirector>();
        var timelineModulePlayer = go.GetComponent<TimelineModulePlayer>();
        
        // A binding of another type gives null; the mixer then returns early for these clips and
        // draws nothing.
        var spriteRender = director.GetGenericBinding(this) as SpriteRenderer;

        // Each clip asset gets its TimelineClip and renderer so its CreatePlayable can pass them
        // on to the behaviour.
        foreach (var timelineClip in GetClips())
        {
            if (timelineClip.asset is SpriteAnimationClip clip)
            {
                clip.timelineClip = timelineClip;
                clip.SpriteRenderer = spriteRender;
            }
        }

        var trackMixer = ScriptPlayable<SpriteTrackMixerBehaviour>.Create(graph, inputCount);

        if (timelineModulePlayer != null)
        {
            // Completion marks the mixer done, so the following pause does not start the
            // free-running loop. The mixer removes this listener when it is destroyed.
            trackMixer.GetBehaviour().TimelineModulePlayer = timelineModulePlayer;
            timelineModulePlayer.OnTimelineCompleteEvent.AddListener(trackMixer.GetBehaviour().OnTimelineComplete);
        }
        
        return trackMixer;
    }
}
