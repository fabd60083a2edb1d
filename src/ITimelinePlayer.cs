/*
 * Gives a timeline's listeners its start point and per-listener binding settings, and a way to
 * trigger its completion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a timeline for its listeners.
/// </summary>
public interface ITimelinePlayer
{
    Transform TimelineStartPoint { get; }
    /// <summary>
    /// Keyed by listener, so each listener has at most one settings entry.
    /// </summary>
    Dictionary<ITimelineListener, TimelineInGameBindingSettingData> InGameBindingSettingDatas { get; }
    void SettingInGameBindingData(ITimelineListener listener, TimelineBindingData bindingData, bool force = true);
    void TriggerCompletion();
}
