/*
 * Base class for behaviour-tree nodes stored as ScriptableObjects. UpdateBT starts a node that has
 * not started, resumes a paused one, and then runs the subclass's OnUpdate coroutine. Success and
 * Stop clear Started, so the next UpdateBT starts the node again, while Pause keeps it started and
 * the next run goes through Restart. Clone makes a separate instance for running.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class NodeBT : ScriptableObject
{
    public enum BTNodeState
    {
        Stop,
        Running,
        Pause,
        Success
    }

    [HideInInspector]
    public string guid;

    [HideInInspector] 
    public Vector2 position;

    [HideInInspector] 
    public Action<BTLogEntry> OnLogPosted;

    [TextArea]
    public string Label;
    [TextArea]
    public string description;
    
    public bool Started { get; private set; }
    public BTNodeState State { get; set; }
    public Blackboard Blackboard { get; set; }

    public virtual IEnumerator UpdateBT()
    {
        if (!Started)
        {
            Start();
        }
        else if(State == BTNodeState.Pause)
        {
            Restart();
        }
        
        yield return OnUpdate();
    }

    public virtual NodeBT Clone()
    {
        return Instantiate(this);
    }

    public virtual void Start()
    {
        // OnStart runs before State becomes Running, so inside OnStart the node still has its
        // previous state.
        OnStart();
        Started = true;
        State = BTNodeState.Running;
        Blackboard.OnPatternStart(this);
    }

    public virtual void Stop()
    {
        // OnStop runs only for a node that has started, so stopping an idle node just resets its
        // state.
        if (Started)
        {
            OnStop();
        }
        Started = false;
        State = BTNodeState.Stop;
    }

    public virtual void Success()
    {
        OnSuccess();
        Started = false;
        State = BTNodeState.Success;
    }
    
    public virtual void Pause()
    {
        // Started stays true, so the next UpdateBT takes the Restart path instead of calling
        // OnStart again.
        OnPause();
        State = BTNodeState.Pause;
    }

    protected virtual void Restart()
    {
        // Resuming makes this node the blackboard's current node again without calling OnStart or
        // OnPatternStart.
        State = BTNodeState.Running;
        Blackboard.BeforeNode = Blackboard.CurrentNode;
        Blackboard.CurrentNode = this;
    }

    protected virtual void OnPause()
    {
        
    }

    protected abstract void OnStart();
    protected abstract void OnStop();
    protected abstract void OnSuccess();
    protected abstract IEnumerator OnUpdate();

    public void PrintLog(string message)
    {
        OnLogPosted?.Invoke(new BTLogEntry(message, BTLogType.Info));
    }
}
