/*
 * Track that hosts camera-switch clips; its bound virtual camera reaches each clip's ProcessFrame
 * as playerData.
 */
using Cinemachine;
using UnityEngine.Timeline;

[TrackClipType(typeof(CinemachineSwitchCameraClipAsset))]
[TrackBindingType(typeof(CinemachineVirtualCamera))]
public class CinemachineSwitchCameraTrack : TrackAsset
{
}
