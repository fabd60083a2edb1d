/*
 * Signals completion to the executing timeline player; executors that are not an ITimelinePlayer
 * are ignored.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TimelineCompleteCommand", menuName = "ScriptableObj/Timeline/Commands/Timeline Complete Command", order = 5)]
public class TimelineCompleteCommand : Command
{
    public override void Execute<T>(T type)
    {
        if (type is ITimelinePlayer timelinePlayer)
        {
            timelinePlayer.TriggerCompletion();
        }
    }
}
