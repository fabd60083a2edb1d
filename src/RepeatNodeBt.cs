using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A decorator that re-runs its child each frame until the child has succeeded repeatTimes times,
/// and then succeeds itself. While the child is Running or Paused, this node copies the child's
/// state.
/// </summary>
public class RepeatNodeBt : DecoratorNodeBt
{
    /// <summary>
    /// The number of times the child must succeed on each run of the node.
    /// </summary>
    [SerializeField]
    private int repeatTimes;
    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
        child.Stop();
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        yield return ProcessChildNode();
    }
    private IEnumerator ProcessChildNode()
    {
        // The count is set again on each run. With 0 or less the node succeeds without running the
        // child, and with 3 the log shows 2, 1 and 0.
        int remaining = repeatTimes;
        while (remaining > 0)
        {
            // A child that has succeeded is started again here, since Success clears its Started
            // flag.
            yield return child.UpdateBT();

            switch (child.State)
            {
                case BTNodeState.Running:
                    State = BTNodeState.Running;
                    yield return MyWaitForUpdate.Get();
                    break;
                case BTNodeState.Pause:
                    State = BTNodeState.Pause;
                    yield return MyWaitForUpdate.Get();
                    break;
                case BTNodeState.Success:
                    remaining--;
                    OnLogPosted?.Invoke(new BTLogEntry($"RepeatNodeBt: {remaining}",BTLogType.Info));
                    break;
                default:
                    // A child in the Stop state throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }
        Success();
    }
}
