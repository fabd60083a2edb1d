/*
 * MonoBehaviour that is both an observer and a subject, so observers can be chained. Subscribe
 * records a subject and attaches to it. Notify filters the incoming type through ObserverMask,
 * stores the sender and type, then runs the OnNotify hook. Its own observers are reached onward
 * through NotifyObservers.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Observer : MonoBehaviour, IObserver, ISubject
{
    public ISubject Subject { get; set; }
    protected ObserverType LastObserverType { get; private set; }
    public List<ISubject> Subjects { get; set; } = new List<ISubject>();
    public List<IObserver> Observers { get; set; } = new List<IObserver>();
    /// <summary>
    /// 观察掩码类型
    /// </summary>
    public virtual int ObserverMask { get; }
    /// <summary>
    /// ADD观察主题
    /// </summary>
    /// <param name="subject"></param>
    public virtual void Subscribe(ISubject subject)
    {
        // Subjects has no duplicate check, so subscribing to the same subject twice adds two
        // entries.
        Subjects.Add(subject);
        subject.Attach(this);
    }
    /// <summary>
    /// 取消观察主题
    /// </summary>
    /// <param name="subject"></param>
    public virtual void DeSubscribe(ISubject subject)
    {
        Subjects.Remove(subject);
        subject.Detach(this);
    }
    /// <summary>
    /// 响应主题通知
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="observerType"></param>
    public virtual void Notify(ISubject subject, ObserverType observerType)
    {
        if(!CheckObserverType(observerType))
            return;
        // Stored before OnNotify so overrides can read which subject sent the notification and
        // with what type.
        this.Subject = subject;
        LastObserverType = observerType;
        OnNotify();
    }

    protected virtual void OnNotify()
    {

    }

    /// <summary>
    /// 检查观察掩码是否与通知类型一致
    /// </summary>
    /// <param name="observerType"></param>
    /// <returns></returns>
    protected bool CheckObserverType(ObserverType observerType)
    {
        // Uses the type's value itself as a flag rather than a shifted bit: mask 5 accepts type 4
        // (5 & 4 = 4) but rejects type 2, and the default mask of 0 rejects everything.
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
