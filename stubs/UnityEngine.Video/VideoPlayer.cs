// Stand-in for UnityEngine.Video: no picture or sound. A VideoPlayer prepares on the next frame (isPrepared,
// prepareCompleted), plays its clip with time advancing by the frame loop (or following externalReferenceTime),
// loops or stops at the clip's length, and records its output settings.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Video
{
    /// <summary>
    /// Each player joins a static list when constructed, and the Reset hook empties that list;
    /// UpdateAll drops dead players and ticks those not on assets, and a tick that finishes
    /// preparing does nothing else, so time first moves on the tick after prepareCompleted.
    /// </summary>
    public enum VideoRenderMode
    {
        CameraFarPlane,
        CameraNearPlane,
        RenderTexture,
        MaterialOverride,
        APIOnly
    }

    public enum VideoAudioOutputMode
    {
        None,
        AudioSource,
        Direct,
        APIOnly
    }

    public enum VideoTimeReference
    {
        Freerun,
        InternalTime,
        ExternalTime
    }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public ushort audioTrackCount { get; set; } = 1;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static readonly List<VideoPlayer> live = new List<VideoPlayer>();
        private readonly Dictionary<ushort, float> volumes = new Dictionary<ushort, float>();
        private readonly Dictionary<ushort, bool> mutes = new Dictionary<ushort, bool>();
        [NonSerialized] private bool preparing;

        public VideoPlayer()
        {
            live.Add(this);
        }

        [field: NonSerialized] public event EventHandler prepareCompleted;

        public VideoClip clip { get; set; }
        public string url { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public VideoTimeReference timeReference { get; set; }
        public double externalReferenceTime { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount { get; set; } = 1;
        public double time { get; set; }
        [field: NonSerialized] public bool isPrepared { get; private set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }
        [field: NonSerialized] public bool isPaused { get; private set; }
        /// <summary>
        /// A player given only a url has length 0 here, unlike Unity, which reports the duration
        /// once prepared, so Tick never loops or stops such a player.
        /// </summary>
        public double length => clip != null ? clip.length : 0.0;

        public void Prepare()
        {
            if (!isPrepared && (clip != null || !string.IsNullOrEmpty(url)))
            {
                preparing = true;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            Prepare();
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPlaying = false;
                isPaused = true;
            }
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            isPrepared = false;
            preparing = false;
            time = 0.0;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => volumes[trackIndex] = volume;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => mutes[trackIndex] = mute;

        private void OnDisable()
        {
            Stop();
        }

        private void Tick()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (preparing)
            {
                preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!isPlaying || !isPrepared)
            {
                return;
            }
            time = timeReference == VideoTimeReference.ExternalTime ? externalReferenceTime : time + Time.unscaledDeltaTime * playbackSpeed;
            if (length > 0.0 && time >= length)
            {
                if (isLooping)
                {
                    time %= length;
                }
                else
                {
                    time = length;
                    isPlaying = false;
                }
            }
        }

        [LoopHook(LoopPhase.Update)]
        internal static void UpdateAll()
        {
            live.RemoveAll(v => !IsAlive(v));
            foreach (VideoPlayer v in live.ToArray())
            {
                if (!v.gameObject.isAsset)
                {
                    v.Tick();
                }
            }
        }

        [LoopHook(LoopPhase.Reset)]
        internal static void ResetAll()
        {
            live.Clear();
        }
    }
}
