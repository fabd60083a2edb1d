/*
 * Asset holding object sound entries, each an ObjectSoundType with an FMOD event reference, plus
 * the max distance the object sound player passes to Init.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "ObjectSoundProfile", menuName = "Sound/ObjectSoundProfile")]

public class ObjectSoundProfile : ScriptableObject
{
	public float MaxDistance;
	public ObjectSoundInfo[] objectSoundInfos;

	/// <summary>
	/// Returns the object entries only when T is ObjectSoundType; any other T gets an empty list.
	/// </summary>
	public IEnumerable<ObjectBaseSoundInfo> GetSoundInfosByType<T>()
    {
		if(typeof(T) == typeof(ObjectSoundType))
			return objectSoundInfos;
		return new List<ObjectBaseSoundInfo>();
    }
}

public abstract class ObjectBaseSoundInfo
{
	public abstract Enum SoundType { get; }
	
	public EventReference eventReference;
}


[Serializable]
public class ObjectSoundInfo : ObjectBaseSoundInfo
{
	public ObjectSoundType soundType;
	public override Enum SoundType => soundType;
}
