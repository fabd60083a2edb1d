/*
 * Mirrors skill points and the equipped skill from the models it registers. On PlayerRunTimeData
 * Init, skillPointSlider is sized to MaxSkillPoint and emptied; SkillPointChanged then sets its
 * fill to SkillPoint. On OutGameData Init or SkillSwitched, PlayerSkills is walked so that each
 * unequipped skill has exactly one icon item under skillIconItemGroup and each equipped skill has
 * none. The equipped skill's icon goes into skillIconImage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSkillPointUI : MonoPresenter
{
    [SerializeField] private PlayerSkillUIProfile skillUIProfile;
    [SerializeField] private SliderUI skillPointSlider;
    [SerializeField] private Image skillIconImage;
    [SerializeField] private RectTransform skillIconItemGroup;

    /// <summary>
    /// Holds one entry per unequipped skill with a live icon; checking it before Instantiate keeps
    /// repeated events from creating duplicate icons.
    /// </summary>
    private readonly Dictionary<PlayerSkillType, IconItem> SkillUIItems = new Dictionary<PlayerSkillType, IconItem>();

    void Start()
    {
        AddModel(Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData);
        AddModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        AddModel(Singleton<GameManager>.Instance.DataManager.OutGameData);
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType); //model은 변경된 데이터 보유 클래스

        if (model is PlayerRunTimeData playerRunTimeData)
        {
            switch (modelEventType)
            {
                case ModelEventType.Init:
                    skillPointSlider.Initialize(playerRunTimeData.MaxSkillPoint);
                    //스킬 포인트 초기화
                    skillPointSlider.SetFill(0);

                    break;
                case ModelEventType.SkillPointChanged:
                    skillPointSlider.SetFill(playerRunTimeData.SkillPoint);

                    //스킬 포인트 증감
                    break;
            }
        }

        if (model is OutGameData outGameData)
        {
            switch (modelEventType)
            {
                case ModelEventType.SkillSwitched:
                case ModelEventType.Init:

                    PlayerSkillType EquipedSkill = PlayerSkillType.Default;

                    // For example, switching from skill A to skill B destroys B's group icon and
                    // creates a new one for A, attached as the group's last child.
                    foreach (var pair in outGameData.PlayerSkills)
                    {
                        if (pair.Value)
                        {
                            // If several entries are true, the last one in dictionary order sets
                            // the main icon.
                            EquipedSkill = pair.Key;

                            if (SkillUIItems.ContainsKey(EquipedSkill) == true)
                            {
                                Destroy(SkillUIItems[EquipedSkill].gameObject);
                                SkillUIItems.Remove(EquipedSkill);
                            }
                        }
                        else
                        {
                            if (SkillUIItems.ContainsKey(pair.Key) == false)
                            {
                                IconItem item = Instantiate(skillUIProfile.SkillUIItemPrefab);
                                // skillUIProfile.SkillInfos must contain every unequipped skill,
                                // or this indexer throws.
                                item.Icon.sprite = skillUIProfile.SkillInfos[pair.Key].SkillIcon;
                                //skillselect ui group에 추가
                                item.transform.SetParent(skillIconItemGroup.transform);
                                SkillUIItems.Add(pair.Key, item);
                            }
                        }
                    }

                    // With no equipped skill, skillIconImage keeps whatever sprite it already had.
                    if (EquipedSkill != PlayerSkillType.Default)
                    {
                        skillIconImage.sprite = skillUIProfile.SkillInfos[EquipedSkill].SkillIcon;
                    }
                    //스킬 UI 아이템 추가
                    break;
            }
        }

    }
}
