using System;

/// <summary>
/// Published when the entity with TargetID accepts a hit.
/// </summary>
[Serializable]
public class HitEvent
{
    public string TargetID;
    public AttackType AttackType;
    public int WeakPointIndex;
}
