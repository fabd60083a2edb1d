using System;

/// <summary>
/// Published when an input the tutorial listens for is made, named by Key.
/// </summary>
[Serializable]
public class InputEvent
{
    public string Key;

    public InputEvent(string key)
    {
        Key = key;
    }
}
