using System;

/// <summary>
/// A message from the object with TargetID, for tutorial conditions.
/// </summary>
[Serializable]
public class ActionEvent
{
    public string TargetID;
    public string ActionMessage;
}
