/*
 * Serializable settings for a sprite clip: frames, playback rate in frames per second, and
 * looping. clip and TimelineOffset are runtime values set by the clip asset and the mixer to line
 * playback up with the timeline.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;

[Serializable]
public class SpriteAnimationData
{
    public TimelineClip clip { get; set; }
    public Sprite[] Sprites;
    public float FrameRate = 10f;
    public bool Loop = true;
    private double timelineOffset = 0;

    public double TimelineOffset
    {
        get
        {
            return timelineOffset;
        }
        set
        {
            timelineOffset = value;
        }
    }


}
