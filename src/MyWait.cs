/*
 * Custom yield instructions for coroutines that wait on scaled time, on unscaled time, or until a
 * condition returns true.
 */
using UnityEngine;

public class MyWaitForSeconds : CustomYieldInstruction
{
    float targetTime;
    public MyWaitForSeconds(float _targetSec)
    {
        // The deadline is fixed at construction, so timing starts when the instruction is created,
        // not when it is yielded.
        targetTime = Time.time + _targetSec;
    }

    public override bool keepWaiting => Time.time < targetTime;
}

/// <summary>
/// 일시정지되어있어도 시간이 흘러감.
/// </summary>
public class MyWaitForSecondsUnscaledTime : CustomYieldInstruction
{
    float targetTime;
    public MyWaitForSecondsUnscaledTime(float _targetSec)
    {
        targetTime = Time.unscaledTime + _targetSec;
    }

    public override bool keepWaiting => Time.unscaledTime < targetTime;
}

public class WaitForBoolean : CustomYieldInstruction
{
    public WaitForBoolean(System.Func<bool> _condition)
    {
        condition = _condition;
    }
    private readonly System.Func<bool> condition;

    /// <summary>
    /// Unity polls this each frame, so the condition is re-run until it returns true.
    /// </summary>
    public override bool keepWaiting => !condition();
}
