/// <summary>
/// Camera shake strength chosen in the settings.
/// </summary>
public enum CameraShakeSetting
{
    Off = 0,
    Half = 1,
    Full = 2,
}
