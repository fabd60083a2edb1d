/*
 * Asset mapping string keys to FMOD events; BGMManager's Start reads it.
 */
using VelvaBex.SerializableDictionary;
using FMODUnity;
using UnityEngine;

public class BGMProfile : ScriptableObject
{
    public SerializableDictionary<string, EventReference> bgmInfo;
}
