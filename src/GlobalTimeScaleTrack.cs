/*
 * Timeline track whose clips are GlobalTimeScaleClipAsset.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackClipType(typeof(GlobalTimeScaleClipAsset))]
public class GlobalTimeScaleTrack : TrackAsset
{
}
