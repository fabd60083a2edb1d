/*
 * Timeline clip asset holding a VideoClip with volume and mute settings; when the graph is built
 * it copies them, with the VideoPlayer and TimelineClip the track assigned to it, into a new
 * VideoPlayableBehaviour. Its duration is the video's length when a clip is set, so new timeline
 * clips match the video.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Video;

public class VideoPlayableClip : PlayableAsset, ITimelineClipAsset
{
    [SerializeField] private VideoClip videoClip;
    [SerializeField, Range(0f, 1f)] private float volume = 1f;
    [SerializeField] private bool muteAudio;

    public TimelineClip timelineClip { get; set; }
	public VideoPlayer VideoPlayer { get; set; }

    public VideoClip VideoClip
    {
        get => videoClip;
        set => videoClip = value;
    }

    public ClipCaps clipCaps => ClipCaps.None;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<VideoPlayableBehaviour>.Create(graph);
        var behaviour = playable.GetBehaviour();
        behaviour.videoClip = videoClip;
        behaviour.volume = volume;
        behaviour.muteAudio = muteAudio;
        // The behaviour does nothing while this player is null, so the track must assign it before
        // the playable is created.
        behaviour.videoPlayer = VideoPlayer;
        behaviour.timelineClip = timelineClip;

        return playable;
    }

    public override double duration
    {
        get
        {
            if (videoClip != null)
                return videoClip.length;
            return base.duration;
        }
    }
}
