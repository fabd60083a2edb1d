/*
 * Declares the abstract timeline player that derived classes implement: playing, skipping,
 * playback speed, hold-to-skip input, per-listener binding flags, completion, and handling Unity
 * Timeline notifications. It holds no state or logic of its own. It also takes part in saving and
 * loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public abstract class BaseTimelinePlayer : SaveAndLoadMonoBehavior, INotificationReceiver, ITimelinePlayer
{
    public abstract void Play();
    public abstract void Skip();
    public abstract void SetPlaybackSpeed(float speed);
    public abstract float GetPlaybackSpeed();

    public abstract void HandleCancelSkip(bool skip);
    public abstract void HandleSubmitSkip();

    public abstract Dictionary<ITimelineListener, TimelineInGameBindingSettingData> InGameBindingSettingDatas { get; }
    /// <summary>
    /// In the shown implementation, force is the value stored in the listener's flag named by the
    /// binding, so the default of true turns that flag on.
    /// </summary>
    public abstract void SettingInGameBindingData(ITimelineListener listener, TimelineBindingData bindingData, bool force = true);
    public abstract Transform TimelineStartPoint { get; }
    public abstract void TriggerCompletion();
    

    public abstract void OnNotify(Playable origin, INotification notification, object context);
}
