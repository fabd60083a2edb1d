/*
 * Timeline track bound to a VideoPlayer whose clips are VideoPlayableClip. While building its
 * mixer it reads the director's binding for this track and stores it, with each clip's
 * TimelineClip, on every VideoPlayableClip, which passes them on to the behaviours it creates.
 * Playback itself is done by those per-clip behaviours.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Video;

[TrackColor(0.8f, 0.2f, 0.3f)]
[TrackBindingType(typeof(VideoPlayer))]
[TrackClipType(typeof(VideoPlayableClip))]
public class VideoPlayableTrack : TrackAsset
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        // The binding is read from the PlayableDirector on the graph's owner; a missing binding,
        // or one that is not a VideoPlayer, gives null, which leaves the clips' behaviours idle.
        var director = go.GetComponent<PlayableDirector>();
        var trackBinding = director.GetGenericBinding(this) as VideoPlayer;

        foreach (var clip in GetClips())
        {
            if (clip.asset is VideoPlayableClip videoClip)
            {
                videoClip.timelineClip = clip;
                videoClip.VideoPlayer = trackBinding;
            }
        }

        return ScriptPlayable<VideoTrackMixerBehaviour>.Create(graph, inputCount);
    }
}

public class VideoTrackMixerBehaviour : PlayableBehaviour
{
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (playerData is not VideoPlayer videoPlayer)
            return;

        int inputCount = playable.GetInputCount();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);

            if (inputWeight > 0f)
            {
                break;
            }
        }
    }
}
