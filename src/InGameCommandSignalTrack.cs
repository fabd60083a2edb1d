/*
 * Red track that holds command signal markers and binds a BaseTimelinePlayer.
 */
using UnityEngine;
using UnityEngine.Timeline;

[TrackColor(0.8f, 0.1f, 0.1f)]
[TrackClipType(typeof(InGameCommandSignal))]
[TrackBindingType(typeof(BaseTimelinePlayer))]
public class InGameCommandSignalTrack : TrackAsset
{
}
