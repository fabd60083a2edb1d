using System;

/// <summary>
/// What the confirm prompt asks. slot is the save slot it is about, or -1 for none.
/// </summary>
public class ConfirmUIData
{
    public string text;
    public ConfirmEventType confirmEventType;
    public int slot = -1;
    public int translationIndex;
    public Action onConfirm;
}
