/*
 * MonoBehaviour base for the observer pattern: NotifyObservers calls Notify on each attached
 * observer with this subject and an ObserverType.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MonoSubject : MonoBehaviour, ISubject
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

    public virtual void NotifyObservers(ObserverType observerType = ObserverType.Default)
    {
        foreach (var observer in Observers)
        {
            observer.Notify(this, observerType);
        }
    }

    public virtual void OnRealease()
    {
        // The loop walks a copy of the list, because Detach removes from Observers and changing a
        // list inside its own foreach throws.
        foreach (var observer in new List<IObserver>(Observers))
        {
            Detach(observer);
        }
        
        Observers.Clear();
    }
}
