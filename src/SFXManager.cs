/*
 * Singleton that, on Awake, fetches one sound-player component per category from its own
 * GameObject and exposes each through a property typed by its SFXEmitter base. A component missing
 * from that GameObject makes GetComponent return null, and the matching property stays null.
 */
using UnityEngine;

public class SFXManager : Singleton<SFXManager>
{
    /// <summary>
    /// Each setter is private, so only this class's Awake assigns the properties.
    /// </summary>
    public SFXEmitter<PlayerSoundType, PlayerSoundProfile> PlayerEmitter { get; private set; }
    public SFXEmitter<EnemySoundType, EnemySoundProfile> EnemyEmitter { get; private set; }
    public SFXEmitter<SwordManSoundType, EnemySoundProfile> SwordManEmitter { get; private set; }
    public SFXEmitter<BowManSoundType, EnemySoundProfile> BowManEmitter { get; private set; }
    public SFXEmitter<BoomManSoundType, EnemySoundProfile> BoomManEmitter { get; private set; }
    public SFXEmitter<rifleManSoundType, EnemySoundProfile> RifleManEmitter { get; private set; }
    public SFXEmitter<SpikeManSoundType, EnemySoundProfile> SpikeManEmitter { get; private set; }
    public SFXEmitter<GunManSoundType, EnemySoundProfile> GunManEmitter { get; private set; }
    public SFXEmitter<EliteMonsterSoundType, EnemySoundProfile> EliteManEmitter { get; private set; }
    public SFXEmitter<ObjectSoundType, ObjectSoundProfile> ObjectEmitter { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        PlayerEmitter = GetComponent<PlayerInGameSoundPlayer>();
        EnemyEmitter = GetComponent<CommonEnemySoundPlayer>();
        SwordManEmitter = GetComponent<SwordManSoundPlayer>();
        BowManEmitter = GetComponent<BowManSoundPlayer>();
        BoomManEmitter = GetComponent<BoomManSoundPlayer>();
        RifleManEmitter = GetComponent<HumanGunManEnemyPlayer>();
        SpikeManEmitter = GetComponent<SpikeManSoundPlayer>();
        GunManEmitter = GetComponent<GunManSoundPlayer>();
        EliteManEmitter = GetComponent<EliteMonster01SoundPlayer>();
        ObjectEmitter = GetComponent<ObjectSoundPlayer>();
    }
}
