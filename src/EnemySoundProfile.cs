/*
 * Asset holding one max distance and one array of sound entries per enemy kind, with a lookup that
 * picks one array by the sound-type enum given as T.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "EnemySoundProfile", menuName = "Sound/EnemySoundProfile")]
public class EnemySoundProfile : ScriptableObject
{
    public float MaxDistance;
    public CommonEnemySoundInfo[] commonEnemySoundInfos;
    public SwordManSoundInfo[] swordManSoundInfos;
    public GunManSoundInfo[] gunManSoundInfos;
    public SpikeManSoundInfo[] spikeManSoundInfos;
    public BoomManSoundInfo[] boomManSoundInfos;
    public BowManSoundInfo[] bowManSoundInfos;
    public HumanGunManSoundInfo[] humanGunManSoundInfos;
    public EliteMonsterSoundInfo[] eliteMonsterSoundInfos;

    /// <summary>
    /// Compares T against each sound-type enum in turn and returns the first matching array as
    /// BaseSoundInfo entries.
    /// </summary>
    public IEnumerable<BaseSoundInfo> GetSoundInfosByType<T>()
    {
  
        if (typeof(T) == typeof(EnemySoundType))
            return commonEnemySoundInfos;
        if (typeof(T) == typeof(SwordManSoundType))
            return swordManSoundInfos;
        if (typeof(T) == typeof(GunManSoundType))
            return gunManSoundInfos;
        if (typeof(T) == typeof(SpikeManSoundType))
            return spikeManSoundInfos;
        if (typeof(T) == typeof(BoomManSoundType))
            return boomManSoundInfos;
        if (typeof(T) == typeof(BowManSoundType))
            return bowManSoundInfos;
        // The rifle-man enum maps to the human gun-man array.
        if (typeof(T) == typeof(rifleManSoundType))
            return humanGunManSoundInfos;
        if (typeof(T) == typeof(EliteMonsterSoundType))
            return eliteMonsterSoundInfos;

        // Any other T yields an empty list rather than null.
        return new List<BaseSoundInfo>();
    }
}
