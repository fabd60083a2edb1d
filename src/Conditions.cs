/*
 * Turns ConditionAsset entries into event-bus listeners that each report the asset's ID once, when
 * a matching event arrives. ConditionFactory picks the class by ConditionType. ConditionWrapper
 * builds the condition, hooks Completed to set IsMet and forward the ID, and then calls Begin to
 * subscribe. Each handler reads its expected values from the asset's JsonArgs and compares them
 * with the incoming event. A match sets isCompleted, so later events are ignored until Reset, and
 * Dispose removes the bus subscription.
 */
using System;
using UnityEngine;

internal sealed class PlayerStateCondition : ICondition
{
    public event Action<string> Completed;
    private readonly ConditionAsset asset;
    private readonly EventBusManager bus;
    private bool isCompleted;

    public PlayerStateCondition(ConditionAsset asset, EventBusManager bus)
    {
        this.asset = asset;
        this.bus = bus;
    }

    public void Begin() => bus.Subscribe<PlayerStateEvent>(OnPressed);
    private void OnPressed(PlayerStateEvent evt)
    {
        if (isCompleted) return;
        // JsonArgs is deserialized into the event type itself, which serves only as a holder of
        // the expected fields. This parse runs on every event that gets past the completed check.
        var arg = JsonUtility.FromJson<PlayerStateEvent>(asset.JsonArgs);
        if (evt.StateType != arg.StateType) return;
        // The flag is set before Completed is invoked, so a handler that raises another
        // PlayerStateEvent cannot complete this condition a second time.
        isCompleted = true;
        Completed?.Invoke(asset.ID);
    }
    public void Reset() => isCompleted = false;
    public void Dispose() => bus.Unsubscribe<PlayerStateEvent>(OnPressed);
}

internal sealed class InputCondition : ICondition
{
    public event Action<string> Completed;
    private readonly ConditionAsset asset;
    private readonly EventBusManager bus;
    private bool isCompleted;

    public InputCondition(ConditionAsset asset, EventBusManager bus)
    {
        this.asset = asset;
        this.bus = bus;
    }

    public void Begin() => bus.Subscribe<InputEvent>(OnPressed);
    private void OnPressed(InputEvent evt)
    {
        if (isCompleted) return;
        var arg = JsonUtility.FromJson<InputEvent>(asset.JsonArgs);
        // Only the key is compared; every other field of the parsed InputEvent is ignored.
        if (evt.Key != arg.Key) return;
        isCompleted = true;
        Completed?.Invoke(asset.ID);
    }
    public void Reset() => isCompleted = false;
    public void Dispose() => bus.Unsubscribe<InputEvent>(OnPressed);
}

internal sealed class HitCondition : ICondition
{
    public event Action<string> Completed;
    private readonly ConditionAsset asset;
    private readonly EventBusManager bus;
    private bool isCompleted;

    public HitCondition(ConditionAsset asset, EventBusManager bus)
    {
        this.asset = asset;
        this.bus = bus;
    }

    public void Begin() => bus.Subscribe<HitEvent>(OnHit);
    private void OnHit(HitEvent evt)
    {
        if(isCompleted) return;
        var arg = JsonUtility.FromJson<HitEvent>(asset.JsonArgs);
        // Both the target and the attack type must equal the expected values; a mismatch in either
        // leaves the condition waiting.
        if (evt.TargetID != arg.TargetID || evt.AttackType != arg.AttackType)
            return;
        // For a shuriken dash attack, the event's weak point index must be at least the expected
        // one. With an expected index of 2, an event with index 1 is ignored, while index 2 or 3
        // completes the condition.
        if (arg.AttackType == AttackType.ShurikenDashAttack && evt.WeakPointIndex < arg.WeakPointIndex)
            return;
        isCompleted = true;
        Completed?.Invoke(asset.ID);
    }
    public void Reset() => isCompleted = false;
    public void Dispose() => bus.Unsubscribe<HitEvent>(OnHit);
}

internal sealed class ActionCondition : ICondition
{
    public event Action<string> Completed;
    private readonly ConditionAsset asset;
    private readonly EventBusManager bus;
    private bool isCompleted;

    public ActionCondition(ConditionAsset asset, EventBusManager bus)
    {
        this.asset = asset;
        this.bus = bus;
    }
    
    public void Begin() => bus.Subscribe<ActionEvent>(OnAction);
    private void OnAction(ActionEvent evt)
    {
        if(isCompleted) return;
        var arg = JsonUtility.FromJson<ActionEvent>(asset.JsonArgs);
        // Both the target and the message must equal the expected values; a mismatch in either
        // leaves the condition waiting.
        if (evt.TargetID != arg.TargetID || evt.ActionMessage != arg.ActionMessage) return;
        isCompleted = true;
        Completed?.Invoke(asset.ID);
    }
    public void Reset() => isCompleted = false;
    public void Dispose() => bus.Unsubscribe<ActionEvent>(OnAction);
}

internal sealed class ConditionWrapper : IDisposable
{
    private readonly ICondition _inst;
    public bool IsMet { get; private set; }

    public ConditionWrapper(ConditionAsset asset, EventBusManager bus, Action<string> onCompleted)
    {
        _inst = ConditionFactory.Create(asset, bus);
        // The handler is attached before Begin subscribes, so no completion can fire without IsMet
        // being set and the callback being told.
        _inst.Completed += id => { IsMet = true; onCompleted?.Invoke(id); };
        _inst.Begin();
    }

    public void Reset()
    {
        // Both the wrapper's flag and the condition's own flag are cleared, so the same
        // subscription can complete again. The bus subscription stays in place.
        IsMet = false;
        _inst.Reset();
    }

    public void Dispose() => _inst.Dispose();
}

internal static class ConditionFactory
{
    public static ICondition Create(ConditionAsset asset, EventBusManager bus)
    {
        // An unlisted ConditionType throws NotSupportedException carrying the type name, so a
        // wrapper is never left without a condition.
        return asset.ConditionType switch
        {
            ConditionType.PlayerState           => new PlayerStateCondition(asset, bus),
            ConditionType.Input           => new InputCondition(asset, bus),
            ConditionType.HitTarget           => new HitCondition (asset, bus),
            ConditionType.Action          => new ActionCondition(asset, bus),
            _                             => throw new NotSupportedException(asset.ConditionType.ToString())
        };
    }
}
