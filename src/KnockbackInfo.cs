using System;
using UnityEngine;

/// <summary>
/// How a hit pushes its target: Power units along DirectionX (-1 or 1), eased by Curve over
/// Duration seconds.
/// </summary>
[Serializable]
public class KnockbackInfo
{
    public float DirectionX;
    public float Power;
    public AnimationCurve Curve;
    public float Duration;

    /// <summary>
    /// A copy for one hit, so that setting its direction leaves the profile's entry as it is.
    /// </summary>
    public KnockbackInfo Copy()
    {
        return (KnockbackInfo)MemberwiseClone();
    }
}
