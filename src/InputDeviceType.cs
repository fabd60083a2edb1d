/// <summary>
/// Input device kinds, with Unknown for any other device.
/// </summary>
public enum InputDeviceType
{
    MouseKeyboard,
    Gamepad,
    Unknown
}
