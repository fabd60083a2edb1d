using System;
using System.Collections.Generic;

/// <summary>
/// One tutorial step: its actions in order, and the conditions that start it over.
/// </summary>
[Serializable]
public class StepAsset
{
    public List<ActionAsset> Actions = new List<ActionAsset>();
    public List<ConditionAsset> ResetConditions = new List<ConditionAsset>();
}
