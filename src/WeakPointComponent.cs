using System;
using UnityEngine.Events;

/// <summary>
/// Shuriken stacks on an entity. Each shuriken that sticks adds a stack up to MaxWeakPoint and
/// raises OnWeakPointChanged with IsStick true; one that sticks when the stacks are full raises
/// it with IsStick false.
/// </summary>
[Serializable]
public class WeakPointComponent
{
    private const int MaxWeakPoint = 3;

    public UnityEvent<WeakPointInfo> OnWeakPointChanged = new UnityEvent<WeakPointInfo>();

    public int WeakPoint { get; private set; }

    public void AddStick(WeakPointInfo weakPointInfo)
    {
        weakPointInfo.IsStick = WeakPoint < MaxWeakPoint;
        if (weakPointInfo.IsStick)
        {
            WeakPoint++;
        }

        OnWeakPointChanged.Invoke(weakPointInfo);
    }

    public virtual void ResetWeakPoint()
    {
        WeakPoint = 0;
    }
}
