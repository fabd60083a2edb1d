/*
 * Plain C# presenter with the same view and model bookkeeping as the MonoBehaviour version. Add
 * methods register an instance once and attach this presenter, remove methods unregister and
 * detach, and the update methods call OnUpdate on every registered view or model. The AddViews
 * overloads forward item by item to AddView.
 */
using System;
using System.Collections.Generic;

public abstract class Presenter : IPresenter
{
    /// <summary>
    /// Both dictionaries key by instance and store the generic argument T used at add time.
    /// </summary>
    protected Dictionary<IView, Type> viewDictionary = new Dictionary<IView, Type>();
    protected Dictionary<IModel, Type> modelDictionary = new Dictionary<IModel, Type>();
    /// <summary>
    /// Defaults to 0, which makes CheckModelType reject every event until a subclass overrides it.
    /// </summary>
    public virtual int ModelMask { get; }

    public virtual void AddView<T>(T view) where T : IView
    {
        if (!viewDictionary.ContainsKey(view))
        {
            Type type = typeof(T);
            viewDictionary.Add(view, type);
            view.Attach(this);
        }
    }

    public virtual void AddViews<T>(T[] views) where T : IView
    {
        foreach (T item in views)
        {
            AddView(item);
        }
    }

    public virtual void AddViews<T>(List<T> views) where T : IView
    {
        foreach (T item in views)
        {
            AddView(item);
        }
    }

    public virtual void AddViews<T>(IEnumerable<T> views) where T : IView
    {
        foreach (T item in views)
        {
            AddView(item);
        }
    }

    public virtual void RemoveView<T>(T view) where T : IView
    {
        if (viewDictionary.ContainsKey(view))
        {
            viewDictionary.Remove(view);
            view.Detach(this);
        }
    }

    public virtual void OnViewEvented<T>(T view, ViewEventType viewEventType) where T : IView
    {
    }

    public virtual void OnViewUpdated()
    {
        foreach (KeyValuePair<IView, Type> item in viewDictionary)
        {
            item.Key.OnUpdate(this);
        }
    }

    public virtual void AddModel<T>(T model) where T : IModel
    {
        if (!modelDictionary.ContainsKey(model))
        {
            Type type = typeof(T);
            modelDictionary.Add(model, type);
            model.Attach(this);
            // Sends Default, not Init, as the first event after attaching.
            model.OnEvent(ModelEventType.Default);
        }
    }

    public virtual void RemoveModel<T>(T model) where T : IModel
    {
        if (modelDictionary.ContainsKey(model))
        {
            modelDictionary.Remove(model);
            model.Detach(this);
        }
    }

    public virtual void OnModelEvented<T>(T model, ModelEventType modelEventType) where T : IModel
    {
    }

    public virtual void OnModelUpdated()
    {
        foreach (KeyValuePair<IModel, Type> item in modelDictionary)
        {
            item.Key.OnUpdate(this);
        }
    }
    protected bool CheckModelType(ModelEventType modelEventType)
    {
        // Shifts 1 by the event's value: ModelMask 1 (binary 001) passes only an event whose value
        // is 0.
        return (ModelMask & (1  << (int)modelEventType)) != 0;
    }
}
