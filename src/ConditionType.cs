/// <summary>
/// Which event a tutorial condition waits for.
/// </summary>
public enum ConditionType
{
    PlayerState,
    Input,
    HitTarget,
    Action,
}
