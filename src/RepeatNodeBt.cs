using System;
using System.Collections;
using UnityEngine;

public class RepeatNodeBt : DecoratorNodeBt
{
    /// <summary>
    /// This field is counted down and never restored, so the repeat count is used up once for each
    /// clone of the node.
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
        // Runs the child until it has succeeded repeatTimes times. A value of 0 or less succeeds
        // immediately.
        while (repeatTimes > 0)
        {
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
                    repeatTimes--;
                    OnLogPosted?.Invoke(new BTLogEntry($"RepeatNodeBt: {repeatTimes}",BTLogType.Info));
                    break;
                default:
                    // A child left in Stop throws here.
                    throw new ArgumentOutOfRangeException();
            }
        }
        Success();
    }
}
