using UnityEngine.Timeline;

/// <summary>
/// No binding or clip type attributes, so the track accepts any clip asset.
/// </summary>
public class PlayerStateInjectionTrack : TrackAsset
{
}
