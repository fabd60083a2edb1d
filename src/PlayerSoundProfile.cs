/*
 * Asset pairing each player sound type with an FMOD event reference, plus the max distance the
 * player sound player passes to Init.
 */
using FMODUnity;
using System;
using UnityEngine;

[Serializable]
public class PlayerSoundInfo
{
	public PlayerSoundType playerSoundType;
	public EventReference eventReference;
}

[CreateAssetMenu(fileName = "PlayerSoundProfile", menuName = "Sound/PlayerSoundProfile")]
public class PlayerSoundProfile : ScriptableObject
{
	public PlayerSoundInfo[] playerSoundInfos;
	public float MaxDistance;
}
