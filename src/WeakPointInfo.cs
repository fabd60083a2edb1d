/// <summary>
/// A change of a weak point. IsStick is true when a shuriken stuck and added a stack, false when
/// a hit landed on the exposed weak point.
/// </summary>
public class WeakPointInfo
{
    public bool IsStick;
    /// <summary>
    /// Direction the hit came from, in degrees.
    /// </summary>
    public float Angle;
    public InGameEntity Source;
}
