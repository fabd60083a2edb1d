/*
 * Maps sound keys to sound prefabs; SoundManager looks names up here and pools one clone stack per
 * distinct prefab.
 */
using UnityEngine;
using VelvaBex.SerializableDictionary;

[CreateAssetMenu(fileName = "SoundScriptableObject", menuName = "Sound/SoundScriptableObject", order = 5)]
public class SoundProfil : ScriptableObject
{
	public SerializableDictionary<string, GameObject> Dic_Sound = new SerializableDictionary<string, GameObject>();
}
