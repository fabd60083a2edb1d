using System;

/// <summary>
/// The buff a character carries. A new BuffInfo is the unbuffed state: normal speed, visible, open
/// to shuriken hits.
/// </summary>
[Serializable]
public class BuffInfo
{
    /// <summary>
    /// Wind buff level; 0 is none. It indexes the player's WindBuffSpeeds and WindBuffDurations.
    /// </summary>
    public int MoveSpeedLevel;
    /// <summary>
    /// Added to the walking speed.
    /// </summary>
    public float MoveSpeed;
    /// <summary>
    /// Share of a timed buff still left, from 1 down to 0; 0 when nothing is timed.
    /// </summary>
    public float BuffDurationRatio;
    /// <summary>
    /// Multiplies movement and animation speed.
    /// </summary>
    public float Speed = 1f;
    /// <summary>
    /// Makes the character invincible while set.
    /// </summary>
    public bool Invisible;
    public bool CanShurikenHit = true;

    public void Reset()
    {
        MoveSpeedLevel = 0;
        MoveSpeed = 0f;
        BuffDurationRatio = 0f;
        Speed = 1f;
        Invisible = false;
        CanShurikenHit = true;
    }
}
