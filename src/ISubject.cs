using System.Collections.Generic;

/// <summary>
/// Keeps a list of observers and notifies them.
/// </summary>
public interface ISubject
{
    List<IObserver> Observers { get; set; }
    void Attach(IObserver observer);
    void Detach(IObserver observer);
    void NotifyObservers(ObserverType observerType);
    void OnRealease();
}
