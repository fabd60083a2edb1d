/// <summary>
/// Which key a guide animation shows.
/// </summary>
public enum EGUIDETYPE
{
    Default,
    AD,
    E,
    L_MOUSE,
    R_MOUSE,
    Q,
    S,
    L_SPACE,
    S_SPACE,
    F,
}
