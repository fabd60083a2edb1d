/*
 * Inspector-configured observer that invokes a UnityEvent on notification. It overrides Notify so
 * that neither ObserverMask nor the sender is consulted; with Once set, only the first
 * notification fires it.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;

public class ObserverEvent:Observer
{

    [SerializeField]
    private UnityEvent onEventTriggered;

    [SerializeField]
    private bool Once = false;

    private bool isTriggered = false;

    public override void Notify(ISubject subject, ObserverType observerType)
    {
        if (!isTriggered)
        {
            if (Once)
            {
                isTriggered = true;
            }
            onEventTriggered?.Invoke();
        }
    }
}
