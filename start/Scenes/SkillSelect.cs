// Stands in for the pause menu's skill select made in Unity's editor: a panel (off until Tab opens it) with
// PlayerSkillSelectUI on its own object, a row of skill buttons (EquipButtonUI, whose outline material marks the
// equipped skill) and the info panel (PlayerSkillInfoUI: title, text, equip and tutorial buttons), and the
// PlayerSkillUIProfile that names the skills the buttons stand for.
using System.Collections.Generic;
using Start.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelvaBex.SerializableDictionary;

namespace Start
{
    public static class SkillSelect
    {
        public static void Build(PauseInputManager pause, Transform parent)
        {
            GameObject panel = Ui.Panel("SkillSelectPanel", parent);
            GameObject selectObject = Wiring.MakeUI("PlayerSkillSelectUI", panel.transform);
            PlayerSkillSelectUI select = selectObject.AddComponent<PlayerSkillSelectUI>();
            List<EquipButtonUI> buttons = new List<EquipButtonUI>();
            for (int i = 0; i < 3; i++)
            {
                buttons.Add(Button<EquipButtonUI>(panel.transform, "Skill" + i, null, -300f + i * 300f, 200f));
            }

            GameObject infoObject = Wiring.MakeUI("PlayerSkillInfoUI", panel.transform);
            infoObject.AddComponent<CanvasGroup>();
            PlayerSkillInfoUI info = infoObject.AddComponent<PlayerSkillInfoUI>();
            Wiring.Set(info, "skillTitleText", Ui.Label(infoObject.transform, "Title", null));
            Wiring.Set(info, "skillInfoText", Ui.Label(infoObject.transform, "Text", null));
            Wiring.Set(info, "equipButton", Button<SelectableButtonUI>(infoObject.transform, "equip", "UI_Skill_Equip", 0f, -100f));
            Wiring.Set(info, "tutorialButton", Button<SelectableButtonUI>(infoObject.transform, "tutorial", "UI_Skill_Tutorial", 0f, -200f));
            Wiring.Set(info, "pauseInputManager", pause);

            Wiring.Set(select, "playerSkillInfoUI", info);
            Wiring.Set(select, "playerSkillUIProfile", Profile());
            Wiring.Set(select, "selectButtons", buttons);
            Wiring.Set(select, "pauseInputManager", pause);
            Wiring.Set(pause, "skillSelectPanel", panel);
            Wiring.Set(pause, "playerSkillSelectUI", select);
        }

        // The skills the select offers, in its buttons' order.
        private static PlayerSkillUIProfile Profile()
        {
            return Engine.BuildAsset(() =>
            {
                PlayerSkillUIProfile profile = ScriptableObject.CreateInstance<PlayerSkillUIProfile>();
                profile.SkillInfos = new SerializableDictionary<PlayerSkillType, PlayerSkillUIInfo>
                {
                    { PlayerSkillType.Default, Info("Shuriken", "Throw a shuriken and dash to where it sticks.") },
                    { PlayerSkillType.MultiThrow, Info("Multiple Throw", "Throw three shuriken in a fan.") }
                };
                return profile;
            });
        }

        private static PlayerSkillUIInfo Info(string name, string description)
        {
            return new PlayerSkillUIInfo { SkillName = name, SkillDescription = description, SkillIcon = Profiles.Blank() };
        }

        // A button with its label; its select rect carries a sprite renderer whose material the button copies.
        private static T Button<T>(Transform parent, string key, string textKey, float x, float y) where T : SelectableButtonUI
        {
            GameObject go = Wiring.MakeUI(key, parent);
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(250f, 60f);
            rect.anchoredPosition = new Vector2(x, y);
            go.AddComponent<SpriteRenderer>().material = new Material(Shader.Find("Custom/Outline"));
            T button = go.AddComponent<T>();
            button.Key = key;
            Wiring.Set(button, "selectRect", rect);
            button.buttonText = Ui.Label(go.transform, "Text", textKey);
            return button;
        }
    }
}
