using System;
using System.Collections.Generic;

/// <summary>
/// Delivers events by their type: Publish&lt;T&gt; calls every handler subscribed for exactly T, in
/// the order they subscribed. A handler may subscribe or unsubscribe while an event is delivered;
/// the change applies from the next Publish.
/// </summary>
public class EventBusManager
{
    private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

    public void Subscribe<T>(Action<T> handler)
    {
        if (handler == null)
        {
            return;
        }

        if (!handlers.TryGetValue(typeof(T), out var list))
        {
            list = new List<Delegate>();
            handlers.Add(typeof(T), list);
        }

        list.Add(handler);
    }

    /// <summary>
    /// Removes one subscription of handler; the others stay.
    /// </summary>
    public void Unsubscribe<T>(Action<T> handler)
    {
        if (handler != null && handlers.TryGetValue(typeof(T), out var list))
        {
            list.Remove(handler);
        }
    }

    public void Publish<T>(T evt)
    {
        if (!handlers.TryGetValue(typeof(T), out var list) || list.Count == 0)
        {
            return;
        }

        foreach (var handler in list.ToArray())
        {
            ((Action<T>)handler).Invoke(evt);
        }
    }
}
