/*
 * Plays a VideoClip on the bound VideoPlayer in step with a timeline clip. On first play it
 * records whether the player's object was active, shows it, blacks out its RawImage and configures
 * the player. Each frame it then either drives the video from the playable's time through an
 * external time reference, fading the image to white once the video plays, or pauses it and moves
 * it to the playable's time. Audio follows the clip's weight times its volume, or zero when muted.
 * When the clip is left with no weight, or the graph stops, the video stops and the object's
 * earlier active state returns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.Video;

[System.Serializable]
public class VideoPlayableBehaviour : PlayableBehaviour
{
    public VideoClip videoClip;
    public float volume;
    public bool muteAudio;

    /// <summary>
    /// Active state recorded at the clip's first play and restored when the clip is torn down.
    /// </summary>
    bool wasActiveBeforeClip = true;

    [System.NonSerialized] public VideoPlayer videoPlayer;
    [System.NonSerialized] public UnityEngine.Timeline.TimelineClip timelineClip;

    /// <summary>
    /// isPreparing is set while an asynchronous Prepare is pending, hasStarted from the first play
    /// until teardown, and isFadedIn once the fade to white has begun.
    /// </summary>
    bool isPreparing = false;
    bool hasStarted = false;
    bool isFadedIn = false;

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (videoPlayer == null || videoClip == null) return;

        // Only the first play after a teardown records state and sets up the player, so resuming a
        // paused clip keeps the state recorded earlier.
        if (!hasStarted)
        {
            wasActiveBeforeClip = videoPlayer.gameObject.activeSelf;

            videoPlayer.gameObject.SetActive(true);

            var raw = videoPlayer.GetComponent<RawImage>();
            if (raw != null)
            {
                raw.DOKill();
                // DOKill stops any earlier tween before the image goes black; the fade to white
                // starts in PrepareFrame once the video is actually playing.
                raw.color = Color.black;
                isFadedIn = false;
            }

            PrepareVideo();
            hasStarted = true;
        }

        SyncVideoToPlayable(playable);

        // Speed follows the timeline's effective speed, kept between 0.1 and 10.
        videoPlayer.playbackSpeed = Mathf.Clamp(info.effectiveSpeed, 0.1f, 10f);
        videoPlayer.Play();
        isPreparing = false;
    }

    public override void PrepareFrame(Playable playable, FrameData info)
    {
        if (videoPlayer == null || videoClip == null) return;

        // Until the player is prepared, the frame only starts preparation and returns, so no time
        // or audio is set on an unprepared player.
        if (!videoPlayer.isPrepared && !isPreparing)
        {
            PrepareVideoAsync();
            return;
        }

        if (isPreparing) return;

        bool shouldPlay = info.evaluationType == FrameData.EvaluationType.Playback;

        // Past the end of a non-looping video the player is treated as not playing, so it is
        // paused and held at the clip's length.
        if (!videoPlayer.isLooping && videoPlayer.clip != null &&
            playable.GetTime() >= videoPlayer.clip.length)
        {
            shouldPlay = false;
        }

        if (shouldPlay)
        {
            videoPlayer.timeReference = VideoTimeReference.ExternalTime;
            if (!videoPlayer.isPlaying)
            {
                videoPlayer.Play();
            }
            else if (!isFadedIn)
            {
                var raw = videoPlayer.GetComponent<RawImage>();
                if (raw != null)
                {
                    isFadedIn = true;
                    raw.DOColor(Color.white, 0.5f);
                }
            }
            // For playable time 4 and playback speed 2 the reference time set is 2.
            videoPlayer.externalReferenceTime = playable.GetTime() / videoPlayer.playbackSpeed;
        }
        else
        {
            // Outside playback, the player runs on its own clock, is paused, and is moved to the
            // playable's time.
            videoPlayer.timeReference = VideoTimeReference.Freerun;
            if (!videoPlayer.isPaused && videoPlayer.isPlaying)
            {
                videoPlayer.Pause();
            }
            SyncVideoToPlayable(playable);
        }

        if (videoPlayer.audioOutputMode == VideoAudioOutputMode.Direct && videoPlayer.clip != null)
        {
            for (ushort i = 0; i < videoPlayer.clip.audioTrackCount; i++)
            {
                if (!muteAudio)
                {
                    // Each audio track gets the blend weight times volume, so weight 0.5 with
                    // volume 0.8 plays at 0.4.
                    videoPlayer.SetDirectAudioVolume(i, info.effectiveWeight * volume);
                }
				else
                {
                    videoPlayer.SetDirectAudioVolume(i, 0f);
                }
            }
        }
        else if (videoPlayer.audioOutputMode == VideoAudioOutputMode.AudioSource)
        {
            var audioSource = videoPlayer.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.volume = muteAudio ? 0f : info.effectiveWeight * volume;
            }
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (videoPlayer == null) return;

        isPreparing = false;

        // A clip that still has weight only pauses the video; one left with zero weight is torn
        // down and its object's active state restored, and the next play sets it up again.
        if (info.effectiveWeight > 0f)
        {
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Pause();
            }
        }
        else
        {
            CleanupVideo();
            if (videoPlayer != null && videoPlayer.gameObject != null)
            {
                videoPlayer.gameObject.SetActive(wasActiveBeforeClip);
            }
            hasStarted = false;
        }
    }

    public override void OnGraphStop(Playable playable)
    {
        CleanupVideo();

        // Only a clip that started has a recorded state to restore.
        if (hasStarted && videoPlayer != null && videoPlayer.gameObject != null)
        {
            videoPlayer.gameObject.SetActive(wasActiveBeforeClip);
        }

        hasStarted = false;
        isPreparing = false;
    }

    /// <summary>
    /// The time reference starts as Freerun and PrepareFrame switches it to external time during
    /// playback; only the first audio track is muted or set here, while PrepareFrame sets per-frame
    /// volume for every track.
    /// </summary>
    void PrepareVideo()
    {
        if (videoPlayer == null || videoClip == null) return;

        videoPlayer.clip = videoClip;
        videoPlayer.isLooping = false;
        videoPlayer.playOnAwake = false;
        videoPlayer.waitForFirstFrame = true;
        videoPlayer.timeReference = VideoTimeReference.Freerun;

        if (videoPlayer.audioOutputMode == VideoAudioOutputMode.Direct && videoPlayer.controlledAudioTrackCount > 0)
        {
            videoPlayer.SetDirectAudioMute(0, muteAudio);
            if (!muteAudio)
            {
                videoPlayer.SetDirectAudioVolume(0, volume);
            }
        }
        else if (videoPlayer.audioOutputMode == VideoAudioOutputMode.AudioSource)
        {
            var audioSource = videoPlayer.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.mute = muteAudio;
                audioSource.volume = volume;
            }
        }
    }

    void PrepareVideoAsync()
    {
        if (videoPlayer == null || videoPlayer.isPrepared || isPreparing) return;

        // Removing before adding keeps a single handler on the event.
        videoPlayer.prepareCompleted -= OnVideoPrepared;
        videoPlayer.prepareCompleted += OnVideoPrepared;

        videoPlayer.time = 0;
        videoPlayer.Prepare();
        isPreparing = true;
    }

    void CleanupVideo()
    {
        if (videoPlayer != null)
        {
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }

            var raw = videoPlayer.GetComponent<RawImage>();
            if (raw != null)
            {
                raw.DOKill();
            }

            // Detaching the handler stops a pending preparation from calling back after teardown.
            videoPlayer.prepareCompleted -= OnVideoPrepared;
        }
    }

    void OnVideoPrepared(VideoPlayer source)
    {
        source.prepareCompleted -= OnVideoPrepared;
        isPreparing = false;

        if (hasStarted && source.clip != null)
        {
            // A started clip rewinds to the start once preparation completes.
            source.time = 0;
        }
    }

    void SyncVideoToPlayable(Playable playable)
    {
        if (videoPlayer == null || videoPlayer.clip == null) return;

        double normalizedTime = playable.GetTime();

        // A looping video wraps, so playable time 25 on a 10 second clip seeks to 5; otherwise the
        // time stops at the clip's length.
        if (videoPlayer.isLooping)
        {
            videoPlayer.time = normalizedTime % videoPlayer.clip.length;
        }
        else
        {
            videoPlayer.time = System.Math.Min(normalizedTime, videoPlayer.clip.length);
        }
    }
}
