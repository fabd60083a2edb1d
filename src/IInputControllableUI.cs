using UnityEngine;

/// <summary>
/// A UI screen that takes focus and handles navigation, submit and cancel while on top of the stack.
/// </summary>
public interface IInputControllableUI
{
    IInputControllableUI LinkedUI { get; set; }
    void TakeFocus();
    void ReleaseFocus();
    bool IsFocused();
    void HandleNavigate(Vector2 direction);
    void HandleSubmit();
    /// <summary>
    /// True when the screen is done and may be popped.
    /// </summary>
    bool HandleCancel();
}
