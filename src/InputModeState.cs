/*
 * Bundles an input priority, a Unity Input System action map and an optional context object, plus
 * an active flag that starts false.
 */
using UnityEngine.InputSystem;

/// <summary>
/// 입력 모드 상태
/// </summary>
public class InputModeState
{
    public InputPriority Priority { get; set; }
    public InputActionMap ActionMap { get; set; }
    public object Context { get; set; }
    public bool IsActive { get; set; }

    public InputModeState(InputPriority priority, InputActionMap actionMap, object context = null)
    {
        Priority    = priority;
        ActionMap   = actionMap;
        Context     = context;
        // A new state stays inactive until IsActive is set through its public setter.
        IsActive = false;
    }
}
