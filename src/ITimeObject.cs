/// <summary>
/// Told by the TimeManager whenever its time scale changes.
/// </summary>
public interface ITimeObject
{
    void OnTimeScaleChanged(float timeScale);
}
