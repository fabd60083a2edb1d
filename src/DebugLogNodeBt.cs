/*
 * An action node that posts an info log entry carrying its message when it starts, when it stops
 * and on each update, and that succeeds within its first update.
 */
using System.Collections;
using UnityEngine;

public class DebugLogNodeBt : ActionNodeBt
{
    public string message;
    protected override void OnStart()
    {
        OnLogPosted?.Invoke(new BTLogEntry("Start: "+message, BTLogType.Info));
    }

    protected override void OnStop()
    {
        OnLogPosted?.Invoke(new BTLogEntry("Stop: "+message, BTLogType.Info));
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        OnLogPosted?.Invoke(new BTLogEntry("Update: "+message, BTLogType.Info));
        Success();
        yield break;
    }
}
