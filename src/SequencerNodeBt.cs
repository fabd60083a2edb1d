/*
 * A composite node that handles one child per OnUpdate call. It starts the child's UpdateBT as its
 * own coroutine on the blackboard's runner and polls the child's state each frame. It moves to the
 * next child when the current one succeeds or stops, and copies the child's state when it pauses.
 * It succeeds once the index passes the last child.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

public class SequencerNodeBt : CompositeNodeBt
{
    /// <summary>
    /// Not serialized, so the position in the sequence is never saved into the asset.
    /// </summary>
    [NonSerialized]
    private int current;

    protected override void OnStart()
    {
        current = 0;
    }

    protected override void OnStop()
    {
        
        // A paused sequencer keeps its index and its children, so it can resume where it left off.
        if (State != BTNodeState.Pause)
        {
            current = 0;
            foreach (NodeBT child in children)
            {
                child.Stop();
            }
        }
    }

    protected override void OnPause()
    {
        // Pausing skips the child in progress, so a resume starts with the next one: with three
        // children, pausing during child 1 resumes at child 2.
        current = Mathf.Min(children.Count, current + 1);
    }

    protected override void OnSuccess()
    {
        current = 0;
        foreach (NodeBT child in children)
        {
            child.Stop();
        }
    }

    protected override IEnumerator OnUpdate()
    {
        if (current >= children.Count)
        {
            Success();
            yield break;
        }

        NodeBT childeNode = children[current];

        // The child runs on its own coroutine, so this loop only watches the child's State.
        Blackboard.Runner.StartCoroutine(childeNode.UpdateBT());
        
        yield return MyWaitForUpdate.Get();

        while (childeNode.State == BTNodeState.Running)
        {
            yield return MyWaitForUpdate.Get();
        }

        switch (childeNode.State)
        {
            case BTNodeState.Running:
                State = BTNodeState.Running;
                break;
            case BTNodeState.Pause:
                State = BTNodeState.Pause;
                break;
            case BTNodeState.Stop:
            case BTNodeState.Success:
                // Stop and Success both count as finished and move to the next child.
                current = Mathf.Min(children.Count, current + 1);
                break;
        }

        if (current >= children.Count)
        {
            Success();
        }
    }
}
