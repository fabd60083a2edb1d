using System;

/// <summary>
/// A tutorial condition: the event it waits for and, as JSON of that event, what must match.
/// </summary>
[Serializable]
public class ConditionAsset
{
    public string ID;
    public ConditionType ConditionType;
    public string JsonArgs;

    public bool IsCompleted { get; set; }
}
