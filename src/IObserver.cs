/// <summary>
/// Receives notifications from the subjects it is attached to.
/// </summary>
public interface IObserver
{
    void Notify(ISubject subject, ObserverType observerType);
}
