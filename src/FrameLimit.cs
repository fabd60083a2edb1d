/// <summary>
/// The frame rate cap; each value is the rate itself, UnLimited is -1 and None (no cap chosen,
/// as with VSync on) is 0.
/// </summary>
public enum FrameLimit
{
    None = 0,
    UnLimited = -1,
    Thirty = 30,
    Sixty = 60,
    Ninety = 90,
    Hundred = 100,
    NinetyPlus = 120,
    OneFF = 144,
    TwoFO = 240,
}
