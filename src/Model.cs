/*
 * Base for models that push events to attached presenters. OnEvent calls OnModelEvented on each
 * one in attach order with this model, while OnUpdate is an empty hook that a presenter's
 * OnModelUpdated calls back into.
 */
using System.Collections.Generic;

public abstract class Model : IModel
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

    public virtual void OnEvent(ModelEventType eventType)
    {
        foreach (IPresenter item in Presenters)
        {
            item.OnModelEvented(this, eventType);
        }
    }

    public virtual void OnUpdate<T>(T presenter) where T : IPresenter
    {

    }
}
