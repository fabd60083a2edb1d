/*
 * Timeline-bound entity that rejects every health change and does nothing in each timeline
 * callback. OnTimelineStart ends at once, so a caller iterating it continues without waiting.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(TimelineBindingProvider))]
public class TimelineInGameEntity : InGameEntity, ITimelineListener
{
    protected override float MaximumHealth { get; } = 100f;
    
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        return false;
    }
    
    public IEnumerator OnTimelineStart(ITimelinePlayer player)
    {
        yield break;
    }

    public void OnTimelineStop(ITimelinePlayer player)
    {
    }

    public void OnTimelinePause(ITimelinePlayer player)
    {
    }

    public void OnTimelineResume(ITimelinePlayer player)
    {
    }

    public void OnTimelineComplete(ITimelinePlayer player)
    {
    }

    public void OnTimelineCommandExecute(ITimelinePlayer player)
    {
    }
}
