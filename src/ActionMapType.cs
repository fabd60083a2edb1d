/// <summary>
/// The input action map a binding belongs to.
/// </summary>
public enum ActionMapType
{
    Player,
}
