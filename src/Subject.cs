/*
 * Plain C# base subject. Observers are held in a list in attach order, and NotifyObservers passes
 * this object and the type to each one. OnRealease detaches every observer by iterating a copy,
 * since Detach edits the list.
 */
using System.Collections.Generic;

public abstract class Subject : ISubject
{
    public List<IObserver> Observers { get; set; } = new List<IObserver>();


    public virtual void Attach(IObserver observer)
    {
        Observers.Add(observer);
    }

    public virtual void Detach(IObserver observer)
    {
        Observers.Remove(observer);
    }

    public virtual void NotifyObservers(ObserverType observerType)
    {
        foreach (IObserver observer in Observers)
        {
            observer.Notify(this,observerType);
        }
    }

    public virtual void OnRealease()
    {
        foreach (var observer in new List<IObserver>(Observers))
        {
            Detach(observer);
        }
        Observers.Clear();
    }
}
