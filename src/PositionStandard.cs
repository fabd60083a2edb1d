/// <summary>
/// The four corners of a box, used as array indices 0 to 3.
/// </summary>
public enum PositionStandard
{
    BottomLeft = 0,
    BottomRight = 1,
    TopRight = 2,
    TopLeft = 3,
}
