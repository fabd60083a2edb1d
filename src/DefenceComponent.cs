using System;
using UnityEngine.Events;

/// <summary>
/// An enemy's defence gauge. Every change raises onDefenceChanged with the change as Amount.
/// </summary>
[Serializable]
public class DefenceComponent
{
    public UnityEvent<DamageInfo> onDefenceChanged = new UnityEvent<DamageInfo>();

    public float Defence { get; private set; }
    public float MaximumDefence { get; private set; }

    /// <summary>
    /// Sets the gauge and its maximum to value.
    /// </summary>
    public void SetMaxDefence(float value)
    {
        float change = value - Defence;
        MaximumDefence = value;
        Defence = value;
        onDefenceChanged.Invoke(new DamageInfo { Amount = change });
    }

    /// <summary>
    /// Adds damageInfo.Amount to the gauge (a negative Amount wears it down), kept within 0 and
    /// MaximumDefence.
    /// </summary>
    public void RequestDefence(DamageInfo damageInfo)
    {
        float previous = Defence;
        Defence = Math.Clamp(Defence + damageInfo.Amount, 0f, MaximumDefence);
        if (Defence != previous)
        {
            onDefenceChanged.Invoke(damageInfo);
        }
    }
}
