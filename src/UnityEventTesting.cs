/*
 * Logs each Unity lifecycle callback and each save or load call so their order can be seen in the
 * console. SaveData and LoadData only add the log and pass the call through to the base class
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnityEventTesting : SaveAndLoadMonoBehavior
{
    void Awake()
    {
        Debug.Log("UnityEventTesting Awake called");
    }
    void Start()
    {
        Debug.Log("UnityEventTesting Start called");
    }
    void OnEnable()
    {
        Debug.Log("UnityEventTesting OnEnable called");
    }
    void OnDisable()
    {
        Debug.Log("UnityEventTesting OnDisable called");
    }
    public override Dictionary<string, object> SaveData()
    {
        Debug.Log("UnityEventTesting SaveData called");
        return base.SaveData();
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        Debug.Log("UnityEventTesting LoadData called");
        base.LoadData(data);
    }
}
