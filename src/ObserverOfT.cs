/*
 * Typed variant of the chaining observer. Subscriptions are stored in a dictionary from each
 * subject to its T view. Each accepted notification shifts the current Subject into BeforeSubject,
 * looks up the new sender as T, and runs OnNotify so overrides can compare the two.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public abstract class Observer<T> : MonoBehaviour, IObserver, ISubject where T : ISubject
{
    public Dictionary<ISubject, T> SubjectDictionary { get; set; } = new Dictionary<ISubject, T>();
    public T Subject { get;set;}
    public T BeforeSubject { get;set;}
    public List<IObserver> Observers { get; set; } = new List<IObserver>();
    public virtual int ObserverMask { get; }
    public virtual void Subscribe(ISubject subject)
    {
        // Subjects that are not T are ignored silently, and a subject already stored is not
        // attached a second time.
        if (subject is T)
        {
            var subjectTemp = (T)subject;
            if (!SubjectDictionary.ContainsKey(subject))
            {
                SubjectDictionary.Add(subject,subjectTemp);
                subjectTemp.Attach(this);
            }
        }
    }

    public virtual void Notify(ISubject subject, ObserverType observerType)
    {
        if(!CheckObserverType(observerType))
            return;
        BeforeSubject = Subject;
        Subject = GetSubject(subject);
        OnNotify();
    }

    protected virtual void OnNotify()
    {
        
    }
    protected T GetSubject(ISubject subject)
    {
        // The sender must have been added through Subscribe; a sender attached to this observer
        // some other way makes this indexer throw KeyNotFoundException.
        return SubjectDictionary[subject];
    }
    
    protected bool CheckObserverType(ObserverType observerType)
    {
        return (ObserverMask & (int)observerType) != 0;
    }
    
    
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
        foreach (var observer in Observers)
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
