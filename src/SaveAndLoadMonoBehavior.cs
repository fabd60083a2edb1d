using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of behaviours that keep their own entries in the in-game save, under keys made from
/// their ID. By itself it saves nothing.
/// </summary>
public abstract class SaveAndLoadMonoBehavior : MonoBehaviour, IDataPersistence
{
    [SerializeField] private string id;

    protected string SaveKey(string key)
    {
        return id + "_" + key;
    }

    public virtual Dictionary<string, object> SaveData()
    {
        return null;
    }

    public virtual void LoadData(Dictionary<string, object> data)
    {
    }
}
