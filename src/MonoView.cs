/*
 * MonoBehaviour base for views: presenters register with Attach, and OnEvented passes this view
 * and the event to each of them in registration order.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MonoView : MonoBehaviour, IView
{
    public List<IPresenter> Presenters { get; set; } = new List<IPresenter>();

    public virtual void Attach(IPresenter presenter)
    {
        Presenters.Add(presenter);
    }
    
    public virtual void Detach(IPresenter presenter)
    {
        Presenters.Remove(presenter);
    }

    public virtual void OnEvented(ViewEventType eventType)
    {
        foreach (var presenter in Presenters)
        {
            presenter.OnViewEvented(this, eventType);
        }
    }
    
    public virtual void OnUpdate<T>(T presenter) where T : IPresenter
    {
    }
}
