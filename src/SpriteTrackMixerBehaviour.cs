/*
 * Mixer for sprite tracks that shows one sprite per frame from the clip currently in contact,
 * working out the frame from the time elapsed since the clip start. If the timeline pauses in play
 * mode before completion has been signalled, a coroutine on GameManager keeps advancing
 * elapsedTime and cycling a looping clip's sprites. When play resumes, the coroutine stops and
 * TimelineOffset absorbs the time it added, so frames continue without a jump. The
 * TimelineModulePlayer completion event sets IsCompleted, which keeps that free-running loop from
 * starting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class SpriteTrackMixerBehaviour : ControlTrackPlayableBehaviour
{
    private SpriteAnimationBehaviour clipBehaviour;
    private int animationIndex;
    /// <summary>
    /// Seconds into the current clip's animation; ProcessFrame writes it and LoopCoroutine advances
    /// it while paused.
    /// </summary>
    private float elapsedTime;
    /// <summary>
    /// Handle of the pause-time loop running on GameManager, or null when none is running.
    /// </summary>
    private Coroutine coroutine;
    public bool IsCompleted;
    public TimelineModulePlayer TimelineModulePlayer;

    /// <summary>
    /// This class never clears the flag, so every later pause of the same graph leaves the sprite
    /// still.
    /// </summary>
    public void OnTimelineComplete() => IsCompleted = true;

    public override void OnPlayableDestroy(Playable playable)
    {
        if (TimelineModulePlayer != null)
            TimelineModulePlayer.OnTimelineCompleteEvent.RemoveListener(OnTimelineComplete);
    }
    
    /// <summary>
    /// A pause before completion hands the animation to the coroutine; a pause after completion
    /// stops any running loop.
    /// </summary>
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        base.OnBehaviourPause(playable, info);

        if (Application.isPlaying)
        {
            SetLoop(!IsCompleted);
        }
    }
    
    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        base.OnBehaviourPlay(playable, info);
        
        if (Application.isPlaying)
        {
            SetLoop(false);
            
            if (clipBehaviour != null)
            {
                var timelineClipStartTime = clipBehaviour.SpriteAnimationData.clip.start;
                var playableTime = (float)playable.GetTime();
                // Example: a clip starting at 2 s, playhead at 5 s (3 s in), and elapsedTime
                // advanced to 4 s by the loop. The offset becomes 4 - 3 = 1, and ProcessFrame then
                // computes 5 + 1 - 2 = 4, carrying on from the same frame.
                clipBehaviour.SpriteAnimationData.TimelineOffset = elapsedTime - (playableTime - timelineClipStartTime);
            }
        }
    }
    
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        // 다음 Clip 또는 마지막 Clip 얻기
        if (GetContactPlayable(playable, out var contactPlayable))
        {
            // The cast expects every input of this mixer to be a SpriteAnimationBehaviour
            // playable, which matches the track's single clip type.
            var scriptPlayable = (ScriptPlayable<SpriteAnimationBehaviour>)contactPlayable;
            clipBehaviour = scriptPlayable.GetBehaviour();
        }
        else
        {
            // Between clips or after the last one, the last clip touched keeps driving, so its
            // final sprite stays on screen or keeps looping.
            var scriptPlayable = (ScriptPlayable<SpriteAnimationBehaviour>)lastContactPlayable;
            clipBehaviour = scriptPlayable.GetBehaviour();
        }

        if (clipBehaviour != null)
        {
            if (clipBehaviour.SpriteRenderer == null)
            {
                return;
            }

            var data = clipBehaviour.SpriteAnimationData;
            var renderer = clipBehaviour.SpriteRenderer;

            var timelineClipStartTime = clipBehaviour.SpriteAnimationData.clip.start;
            var timelineOffset = clipBehaviour.SpriteAnimationData.TimelineOffset;
            
            // elapsed = playhead + offset - clip start; for example, a playhead at 3.5 s, a start
            // of 2 s and an offset of 0 give 1.5 s.
            elapsedTime = (float)(playable.GetTime() + timelineOffset - timelineClipStartTime);
            
            // Nothing is drawn at or before the clip start (elapsed <= 0), or when the clip has no
            // sprites.
            if (data != null && data.Sprites != null && data.Sprites.Length > 0 && elapsedTime > 0)
            {
                var totalFrames = data.Sprites.Length;
                var frameRate = data.FrameRate;

                // elapsedTime을 기반으로 애니메이션 인덱스 계산
                animationIndex = Mathf.FloorToInt(elapsedTime * frameRate);

                // At 10 fps and 1.5 s the raw index is 15. With 6 sprites, looping gives 15 % 6 =
                // 3 and non-looping clamps to 5.
                if (data.Loop)
                {
                    animationIndex %= totalFrames;
                }
                else
                {
                    animationIndex = Mathf.Clamp(animationIndex, 0, totalFrames - 1);
                }

                // 스프라이트 설정
                renderer.sprite = data.Sprites[animationIndex];
            }
        }
    }
    
    /// <summary>
    /// Any running loop is stopped before a new one starts, so at most one runs at a time; a new
    /// loop starts only for a looping clip.
    /// </summary>
    public void SetLoop(bool isLoop)
    {
        if (isLoop)
        {
            if (coroutine != null)
            {
                Singleton<GameManager>.Instance?.StopCoroutine(coroutine);
                coroutine = null; 
            }

            if (clipBehaviour != null && clipBehaviour.SpriteAnimationData != null &&
                clipBehaviour.SpriteAnimationData.Loop)
            {
                coroutine = Singleton<GameManager>.Instance?.StartCoroutine(LoopCoroutine());
            }
        }
        else
        {
            if (coroutine != null)
            {
                Singleton<GameManager>.Instance?.StopCoroutine(coroutine);
                coroutine = null; 
            }
        }
    }

    /// <summary>
    /// Captures the clip's data once, so later clip changes do not affect a running loop. It runs
    /// until the renderer is destroyed or SetLoop stops it.
    /// </summary>
    private IEnumerator LoopCoroutine()
    {
        var animData = clipBehaviour.SpriteAnimationData;
        var spriteRenderer = clipBehaviour.SpriteRenderer;
        var totalFrames = animData.Sprites.Length;
        var frameRate = animData.FrameRate;

        while (spriteRenderer != null)
        {
            // Max keeps the index non-negative while elapsedTime is still negative, for example
            // when paused before the clip start.
            animationIndex = Mathf.Max(0, Mathf.FloorToInt(elapsedTime * frameRate));
            animationIndex %= totalFrames;
            spriteRenderer.sprite = animData.Sprites[animationIndex];

            // Advances with scaled game time, so a timeScale of 0 freezes the loop.
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }
}
