using System;
using System.Collections.Generic;

/// <summary>
/// A tutorial action with its JSON arguments. WaitForConditions makes the next action wait until
/// Conditions are met.
/// </summary>
[Serializable]
public class ActionAsset
{
    public ActionType Type;
    public string JsonArgs;
    public bool WaitForConditions;
    public List<ConditionAsset> Conditions = new List<ConditionAsset>();
}
