using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A one-shot zone that invokes its event and then turns off its own collider.
/// </summary>
public class EventTrigger : Trigger
{
    public UnityEvent OnEnterEvent;

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        // The collider is disabled before the event, so the event can re-enable the collider if
        // needed.
        boxCollider2D.enabled = false;
        OnEnterEvent?.Invoke();
    }
}
