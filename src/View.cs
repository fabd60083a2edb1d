/*
 * Plain C# counterpart of MonoView for views that are not components: OnEvented passes this view
 * and the event to each attached presenter.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class View : IView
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
