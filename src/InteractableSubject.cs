/*
 * Gives an in-game interactive object a subject role. Observers are kept in a list, each
 * NotifyObservers call passes this object and the type to every one in attach order, and
 * OnRealease detaches them all.
 */
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

public abstract class InteractableSubject:InteractiveObjectInGame,ISubject
{

    public List<IObserver> Observers { get; set; }=new List<IObserver>();

    public void Attach(IObserver observer)
    {
        Observers.Add(observer);
    }

    public void Detach(IObserver observer)
    {
        Observers.Remove(observer);
    }

    public void NotifyObservers(ObserverType observerType = ObserverType.Default)
    {
        foreach (IObserver observer in Observers)
        {
            observer.Notify(this,observerType);
        }
    }

    public void OnRealease()
    {
        // Iterates a copy because Detach removes from Observers, and changing a List while
        // enumerating it throws.
        foreach (var observer in new List<IObserver>(Observers))
        {
            Detach(observer);
        }
        Observers.Clear();
    }
}
