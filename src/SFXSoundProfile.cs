/*
 * Asset of string-keyed FMOD event tables, one per sound group: common enemy, each enemy kind,
 * elite boss, objects, player, UI and timeline. Odin's FoldoutGroup folds each table under its own
 * label in the inspector. Every table starts as an empty serializable dictionary, so a fresh asset
 * has no null fields.
 */
using VelvaBex.SerializableDictionary;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;


/// <summary>
/// With no arguments, Unity builds the Create menu entry and the new asset's default name from the
/// class name.
/// </summary>
[CreateAssetMenu]
public class SFXSoundProfile : ScriptableObject
{
    //적 공통
    [FoldoutGroup("적 공통")]
    public SerializableDictionary<string, EventReference> CommonEnemy = new SerializableDictionary<string, EventReference>();
    //자폭병
    [FoldoutGroup("자폭병")]
    public SerializableDictionary<string, EventReference> BombMan = new SerializableDictionary<string, EventReference>();
    //궁수
    [FoldoutGroup("궁수")]
    public SerializableDictionary<string, EventReference> BowMan = new SerializableDictionary<string, EventReference>();
    //전사
    [FoldoutGroup("전사")]
    public SerializableDictionary<string, EventReference> SwordMan = new SerializableDictionary<string, EventReference>();
    //돌진
    [FoldoutGroup("돌진")]
    public SerializableDictionary<string, EventReference> SpikeMan = new SerializableDictionary<string, EventReference>();
    //캐논
    [FoldoutGroup("캐논")]
    public SerializableDictionary<string, EventReference> CanonMan = new SerializableDictionary<string, EventReference>();
    //라이플
    [FoldoutGroup("라이플")]
    public SerializableDictionary<string, EventReference> RifleMan = new SerializableDictionary<string, EventReference>();
    //엘리트
    [FoldoutGroup("앨리트 보스")]
    public SerializableDictionary<string, EventReference> EliteBoss = new SerializableDictionary<string, EventReference>();
    //오브젝트
    [FoldoutGroup("오브젝트")]
    public SerializableDictionary<string, EventReference> Object = new SerializableDictionary<string, EventReference>();
    //플레이어
    [FoldoutGroup("플레이어")]
    public SerializableDictionary<string, EventReference> Player = new SerializableDictionary<string, EventReference>();
    //UI
    [FoldoutGroup("UI")]
    public SerializableDictionary<string, EventReference> UI = new SerializableDictionary<string, EventReference>();

    /// <summary>
    /// Timeline table in its own foldout like the groups above; its keys are free-form strings, so
    /// nothing ties them to an enum.
    /// </summary>
    [FoldoutGroup("타임라인")]
    public SerializableDictionary<string, EventReference> Timeline = new SerializableDictionary<string, EventReference>();
}
