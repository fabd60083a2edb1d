using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An enemy's defence gauge. A hit's change (RequestDefence) raises onDefenceChanged with the change
/// as Amount.
/// </summary>
[Serializable]
public class DefenceComponent
{
    public UnityEvent<DamageInfo> onDefenceChanged = new UnityEvent<DamageInfo>();

    /// <summary>
    /// The top of the gauge set in the inspector; 0 leaves it to the values given.
    /// </summary>
    [SerializeField] private float maximumDefenceLimit;

    public float Defence { get; private set; }
    public float MaximumDefence { get; private set; }

    /// <summary>
    /// Sets the gauge and its maximum to value, within the inspector's limit when one is set. It
    /// raises no onDefenceChanged, so a refill each frame reaches no listener.
    /// </summary>
    public void SetMaxDefence(float value)
    {
        MaximumDefence = maximumDefenceLimit > 0f ? Math.Min(value, maximumDefenceLimit) : value;
        Defence = MaximumDefence;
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
