/*
 * Shared base for a countdown trigger that shows minutes and seconds on four digit renderers, each
 * scrolled by a shader UV offset, and mirrors the time as text on the game's timer UI. Subclasses
 * set minute and second, call InitTimerSprite to show the start value and StartTimerAnimation to
 * count down; the routine moves the digits once per second and calls the subclass's OnTimeOver
 * when time runs out. Leaving the area hides the prompt and fades the outline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class TimeAttackTimerBase : Trigger
{
    [FoldoutGroup("빌트인")] [SerializeField] protected Animator ani;
    [FoldoutGroup("빌트인")] [SerializeField] protected List<Renderer> renders;
    [FoldoutGroup("빌트인")] [SerializeField] protected Collider2D coll;
    [FoldoutGroup("빌트인")] [SerializeField] protected InteractiveInGameUI interactiveInGameUI;

    [FoldoutGroup("빌트인")]
    [SerializeField] protected List<SpriteRenderer> sprites;
    
    [FoldoutGroup("빌트인")][SerializeField] protected float alphaTime = 0.2f;
    
    protected int minute;
    protected int second;

    protected readonly int UvOffset = Shader.PropertyToID("_OffsetUvY");

    [HideInInspector] public PlayerStateMachine player;
    public string currentTime = "00:00.000";

    protected Coroutine timerRoutine;
    [HideInInspector] public bool isTimeOver;
    
    protected abstract void OnTimeOver(DamageInfo damageInfo);

    /// <summary>
    /// Needs at least four renderers. Each digit d maps to offset (9 - d) * 0.1, or (5 - d) / 6 for
    /// the tens of seconds, which has six values; e.g. 02:35 gives 0.9, 0.7, about 0.33 and 0.4.
    /// </summary>
    protected void InitTimerSprite()
    {
        const float yStep = 0.1f;
        const float yStepSeconds = 1f / 6f;

        var mi0 = (minute / 10) % 10;
        var mi1 = minute % 10;
        var s0 = (second / 10) % 6;
        var s1 = second % 10;

        renders[0].material.SetFloat(UvOffset, (9 - mi0) * yStep);
        renders[1].material.SetFloat(UvOffset, (9 - mi1) * yStep);
        renders[2].material.SetFloat(UvOffset, (5 - s0) * yStepSeconds);
        renders[3].material.SetFloat(UvOffset, (9 - s1) * yStep);
    }

    protected void StartTimerAnimation()
    {
        // Stopping any running countdown first keeps two routines from ticking the same digits.
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
        }

        timerRoutine = StartCoroutine(TimerAnimationRoutine());
    }

    public void StopTimerAnimation()
    {
        if (timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
        }
    }

    private IEnumerator TimerAnimationRoutine()
    {
        // totalTime drains as a float while nextSecond marks the next whole second at which the
        // digits move, so digits change once per second while the text updates every frame.
        var totalTime = minute * 60f + second;
        var nextSecond = totalTime - 1f;
        var timerUI = Singleton<GameManager>.Instance.timerUI;

        while (totalTime > 0f)
        {
            var minutes = (int)(totalTime / 60f);
            var seconds = (int)(totalTime % 60f);
            var milliseconds = (int)((totalTime % 1f) * 1000);
            currentTime = $"{minutes:00}:{seconds:00}";

            timerUI.SetTimerText(currentTime);

            if (totalTime <= nextSecond)
            {
                var mi0 = (minutes / 10) % 10;
                var mi1 = minutes % 10;
                var s0 = (seconds / 10) % 10;
                var s1 = seconds % 10;

                var yValues = new[]
                {
                    (9 - mi0) * 0.1f,
                    (9 - mi1) * 0.1f,
                    (5 - s0) * (1f / 6f),
                    (9 - s1) * 0.1f
                };

                for (var i = 0; i < renders.Count && i < yValues.Length; i++)
                {
                    var mat = renders[i].material;
                    var from = mat.GetFloat(UvOffset);
                    var desired = yValues[i];

                    // Kills the previous tween on this material, tied to it by SetTarget below, so
                    // an unfinished one cannot fight the new one.
                    mat.DOKill();

                    var delta = desired - from;
                    // Wrapping the difference to about ±0.5 makes the roll take the short way:
                    // from 0.9 to 0.0 the delta -0.9 becomes 0.1, so it tweens to 1.0 instead of
                    // back through 0.8 down to 0.1.
                    delta -= Mathf.Round(delta);
                    desired = from + delta;

                    DOTween.To(() => mat.GetFloat(UvOffset), x => mat.SetFloat(UvOffset, x), desired, 1f)
                           .SetTarget(mat)
                        .OnComplete(() => mat.SetFloat(UvOffset, desired));
                }

                Singleton<FmodSfxPool>.Instance.PlaySound("TimerTimeDown",transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object, true);

                nextSecond--;
            }

            // Time drains only while the game's own time scale is positive, so a pause freezes the
            // clock.
            if (Singleton<GameManager>.Instance.TimeManager.TimeScale > 0f)
            {
                totalTime -= Time.deltaTime;
            }
            
            yield return null;
        }

        currentTime = "00:00.000";
        OnTimeOver(null);
    }

    protected void SetOutlineAlpha(float destValue, float time)
    {
        if (sprites == null || sprites.Count == 0) return;
        
        foreach (var sprite in sprites)
        {
            sprite.material.DOFloat(destValue, "_OutlineAlpha", time);
        }
    }
    
    /// <summary>
    /// First throws on an empty list, so at least one sprite must be assigned.
    /// </summary>
    public Vector3 GetGuidePosition()
    {
        return sprites.First().transform.position;
    }

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
    }

    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);
        
        // Undoes what the subclass's OnEnter sets: clears the player's area trigger, hides the
        // prompt and fades the outline out.
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);
        
        SetOutlineAlpha(0f, alphaTime);
    }
}
