using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds a character's buff. A request replaces the whole buff; a timed one counts
/// BuffDurationRatio down from 1 and then resets the buff. On the player the wind level also sets
/// MoveSpeed from the combat profile's WindBuffSpeeds.
/// </summary>
[Serializable]
public class BuffComponent
{
    public UnityEvent<BuffInfo> onBuffChanged = new UnityEvent<BuffInfo>();

    public BuffInfo BuffInfo { get; private set; } = new BuffInfo();

    /// <summary>
    /// The buff as it was before the last change.
    /// </summary>
    public BuffInfo PreviousBuffInfo { get; private set; } = new BuffInfo();

    private CharacterInGameEntity owner;
    private Coroutine timerCoroutine;

    public void Init(CharacterInGameEntity entity)
    {
        owner = entity;
    }

    /// <summary>
    /// Applies the buff until it is replaced or reset.
    /// </summary>
    public void RequestBuff(BuffInfo buffInfo)
    {
        StopTimer();
        Apply(buffInfo, 0f);
    }

    /// <summary>
    /// Applies the buff for duration seconds of game time.
    /// </summary>
    public void RequestBuff(BuffInfo buffInfo, float duration)
    {
        StopTimer();
        Apply(buffInfo, 1f);

        // Timing needs a running owner; without one the buff simply stays.
        if (owner != null && owner.isActiveAndEnabled && duration > 0f)
        {
            timerCoroutine = owner.StartCoroutine(TimerRoutine(duration));
        }
    }

    public void ResetBuff()
    {
        StopTimer();
        Apply(new BuffInfo(), 0f);
    }

    private void Apply(BuffInfo buffInfo, float durationRatio)
    {
        // The request may be the current buff itself (a renewal), so it is copied before anything
        // is overwritten.
        var next = Copy(buffInfo);
        next.BuffDurationRatio = durationRatio;
        next.MoveSpeed = GetMoveSpeed(next.MoveSpeedLevel, next.MoveSpeed);

        PreviousBuffInfo = BuffInfo;
        BuffInfo = next;
        onBuffChanged.Invoke(BuffInfo);
    }

    private float GetMoveSpeed(int level, float requested)
    {
        if (owner is PlayerInGameEntity player && player.PlayerStateMachine != null)
        {
            var speeds = player.PlayerStateMachine.combatProfile.WindBuffSpeeds;
            return speeds != null && level > 0 && level < speeds.Length ? speeds[level] : 0f;
        }

        return requested;
    }

    private IEnumerator TimerRoutine(float duration)
    {
        var timedBuff = BuffInfo;
        float elapsed = 0f;
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
            timedBuff.BuffDurationRatio = Mathf.Clamp01(1f - elapsed / duration);
        }

        timerCoroutine = null;
        if (BuffInfo == timedBuff)
        {
            ResetBuff();
        }
    }

    private void StopTimer()
    {
        if (timerCoroutine != null)
        {
            if (owner != null)
            {
                owner.StopCoroutine(timerCoroutine);
            }

            timerCoroutine = null;
        }
    }

    private static BuffInfo Copy(BuffInfo source)
    {
        return new BuffInfo
        {
            MoveSpeedLevel = source.MoveSpeedLevel,
            MoveSpeed = source.MoveSpeed,
            BuffDurationRatio = source.BuffDurationRatio,
            Speed = source.Speed,
            Invisible = source.Invisible,
            CanShurikenHit = source.CanShurikenHit
        };
    }
}
