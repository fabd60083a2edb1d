// 이벤트 퍼블리셔. 사이이벤트-퍼스트이벤트가 필요할때 이런 식으로 구현하면 쉬움.
using System;
using UnityEngine;

/// <summary>
/// Once any handler calls Cancel, the flag stays true for this context.
/// </summary>
public sealed class EventContext
{
    public bool IsCancel { get;  private set; }
    public void Cancel() => IsCancel = true;
}

public class EventPublisher
{
    public event Action<EventContext> onBeforeEvent;
    public event Action onAfterEvent;

    public void DoAction()
    {
        // 액션 구현부
        EventContext context = new EventContext();
        onBeforeEvent?.Invoke(context);

        // Any before-handler's cancel skips the after-event; each call gets a fresh context, so
        // cancels don't carry over.
        if (context.IsCancel) return;

        onAfterEvent?.Invoke();
    }
}
