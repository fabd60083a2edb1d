/// <summary>
/// Kind of a behaviour-tree log entry.
/// </summary>
public enum BTLogType
{
    Info,
}
