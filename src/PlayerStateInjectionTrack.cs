using UnityEngine.Timeline;

/// <summary>
/// No binding attribute; the track hosts state injection clips.
/// </summary>
[TrackClipType(typeof(PlayerStateInjectionClipAsset))]
public class PlayerStateInjectionTrack : TrackAsset
{
}
