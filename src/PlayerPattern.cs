/*
 * Base for multi-step player actions run by a state. Enter clears the exclusion set, CheckPattern
 * yields the coroutine returned by EnterEvent when one is set, and Exit invokes ExitEvent with the
 * owning state.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
public abstract class PlayerPattern
{
    public Func<PlayerState, IEnumerator> EnterEvent { get; set; }
    public Action<PlayerState> LogicEvent { get; set; }
    public Action<PlayerState> ExitEvent { get; set; }
    protected HashSet<Transform> excludedHashSet = new HashSet<Transform>();

    public virtual void Enter(PlayerStateMachine stateMachine, PlayerState state)
    {
        excludedHashSet.Clear();
    }
    

    public virtual void Exit(PlayerStateMachine stateMachine, PlayerState state)
    {
        ExitEvent?.Invoke(state);
    }

    public virtual IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        if (EnterEvent != null)
            yield return EnterEvent?.Invoke(state);

    }
}
