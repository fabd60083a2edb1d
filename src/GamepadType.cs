/// <summary>
/// Gamepad family, for button names.
/// </summary>
public enum GamepadType
{
    Generic,
    PlayStation,
    Xbox,
    Switch,
}
