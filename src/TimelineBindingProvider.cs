/*
 * Registers this component under BindingKey with the data manager while it is enabled, and
 * unregisters it on disable. Players find it by that key and bind its named objects to tracks.
 * Unless WithOutListener is set, it caches an ITimelineListener from the same GameObject.
 */
using System;
using VelvaBex.SerializableDictionary;
using UnityEngine;

public class TimelineBindingProvider : MonoBehaviour
{
    [FoldoutGroup("레퍼런스", "[타임라인 바인딩 정보]")]
    public string BindingKey = "";
    public bool WithOutListener = false;
    [FoldoutGroup("레퍼런스", "[타임라인 바인딩 정보]")]
    public SerializableDictionary<string, UnityEngine.Object> Bindings = new SerializableDictionary<string, UnityEngine.Object>();
    public ITimelineListener Listener { get; private set; }

    private void OnEnable()
    {
        GameManager.Instance.DataManager.RegisterTimelineProvider(BindingKey, this);
        
        if(WithOutListener) return;
        // The listener is read only in OnEnable; with WithOutListener set, it keeps its previous
        // value, which is null at first.
        Listener = GetComponent<ITimelineListener>();
    }

    private void OnDisable()
    {
        GameManager.Instance.DataManager.UnregisterTimelineProvider(BindingKey);
    }
}
