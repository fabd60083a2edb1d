using System.Collections;

/// <summary>
/// Takes part in a timeline: told when it starts, stops, pauses, resumes, completes and when one of
/// its commands runs. The timeline waits for OnTimelineStart to finish before it plays.
/// </summary>
public interface ITimelineListener
{
    IEnumerator OnTimelineStart(ITimelinePlayer player);
    void OnTimelineStop(ITimelinePlayer player);
    void OnTimelinePause(ITimelinePlayer player);
    void OnTimelineResume(ITimelinePlayer player);
    void OnTimelineComplete(ITimelinePlayer player);
    void OnTimelineCommandExecute(ITimelinePlayer player);
}
