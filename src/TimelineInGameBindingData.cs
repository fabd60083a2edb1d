/*
 * Serializable data that maps tracks to a provider key and a binding name, plus the per-listener
 * flags a player turns on when that listener's binding is registered.
 */
using System;
using VelvaBex.SerializableDictionary;
using UnityEngine;
using UnityEngine.Timeline;

[Serializable]
public class TimelineBindingData
{
    /// <summary>
    /// The player uses this as the provider key and BindingName as the key into that provider's
    /// bindings.
    /// </summary>
    public string ListenerName;
    public string BindingName;
}

[Serializable]
[CreateAssetMenu(fileName = "TimelineInGameBindingData", menuName = "Timeline/TimelineInGameBindingData")]
public class TimelineInGameBindingData : ScriptableObject
{
    public TimelineAsset TimelineAsset;
    public SerializableDictionary<TrackAsset, TimelineBindingData> BindingDatas = new SerializableDictionary<TrackAsset, TimelineBindingData>();
}

public class TimelineInGameBindingSettingData
{
    /// <summary>
    /// Set when a listener registers a binding named "PhysicalBinding"; the next field does the
    /// same for "RenderAnimationBinding".
    /// </summary>
    public bool PhysicalBinding;
    public bool RenderAnimationBinding;
}
