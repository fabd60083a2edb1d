/*
 * Asset data for the skill UI: for each skill type a name, a description and an icon, plus the
 * icon item prefab used for unequipped skills.
 */
using UnityEngine;
using VelvaBex.SerializableDictionary;
using System;

[Serializable]
public class PlayerSkillUIInfo
{
    public string SkillName;
    public string SkillDescription;
    public Sprite SkillIcon;
}

[CreateAssetMenu(fileName = "Scr_PlayerSkillUIProfile", menuName = "UI/PlayerSkillUIProfile", order = 1)]
public class PlayerSkillUIProfile : ScriptableObject
{
    public IconItem SkillUIItemPrefab;
    /// <summary>
    /// Entry order decides which button each skill gets in PlayerSkillSelectUI.
    /// </summary>
    public SerializableDictionary<PlayerSkillType, PlayerSkillUIInfo> SkillInfos = new SerializableDictionary<PlayerSkillType, PlayerSkillUIInfo>();
}
