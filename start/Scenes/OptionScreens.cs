// Stands in for the options screens made in Unity's editor, laid out once in the main menu and once in the pause
// menu: OptionUI's list (gameplay, video, audio, keyboard, gamepad) with its five panels below it. Gameplay: the
// mouse-direction attack toggle, vibration and dead-zone sliders, the camera-shake cycle, story mode (in its own
// row) and reset. Video: brightness, screen mode, resolution, frame limit, VSync and reset. Audio: master, music
// and effects, and reset. Keyboard and gamepad: two binding slots for each of four actions (a warning image per
// action), shown as key icons, and reset.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class OptionScreens
    {
        public static readonly string[] KeyboardActions = { "KB_Jump", "KB_StrongAttack", "KB_Dash", "KB_Interactive" };
        public static readonly string[] GamepadActions = { "GP_Jump", "GP_Attack", "GP_Dash", "GP_Interactive" };

        public static OptionUI Build(Transform parent)
        {
            GameObject go = Ui.Panel("OptionUI", parent, false);
            OptionUI option = go.AddComponent<OptionUI>();
            List<OutGameButtonUI> list = new List<OutGameButtonUI>();
            string[] keys = { "gameplay", "video", "audio", "keyboard", "gamepad" };
            for (int i = 0; i < keys.Length; i++)
            {
                list.Add(Ui.Button(go.transform, keys[i], "UI_Option_" + keys[i], -700f, 200f - i * 100f));
            }
            Wiring.Set(option, "selectButtons", list);
            Wiring.Set(option, "gamePlaySettingUI", GamePlay(go.transform));
            Wiring.Set(option, "videoSettingUI", Video(go.transform));
            Wiring.Set(option, "audioSettingUI", Audio(go.transform));
            Wiring.Set(option, "keyboardBindingUI", Bindings<KeyboardBindingUI>(go.transform, KeyboardActions, false));
            Wiring.Set(option, "gamePadBindingUI", Bindings<GamePadBindingUI>(go.transform, GamepadActions, true));
            return option;
        }

        private static GamePlaySettingUI GamePlay(Transform parent)
        {
            GamePlaySettingUI ui = Panel<GamePlaySettingUI>(parent, "selectButtons", (Toggle, "mouseCursorDir"), (Slider, "viberate"),
                (Slider, "padDeadZone"), (Value, "cameraShake"), (StoryRow, "storyMode"));
            Wiring.Set(ui, "storyModeButton", ui.transform.Find("StoryModeRow/storyMode").GetComponent<OutGameButtonUI>());
            return ui;
        }

        private static VideoSettingUI Video(Transform parent)
        {
            return Panel<VideoSettingUI>(parent, "selectedUis", (Slider, "brightness"), (Value, "screenMode"), (Value, "resolution"),
                (Value, "frameLimit"), (Toggle, "vsync"));
        }

        private static AudioSettingUI Audio(Transform parent)
        {
            return Panel<AudioSettingUI>(parent, "selectableUIs", (Slider, "master"), (Slider, "bgm"), (Slider, "sfx"));
        }

        // A settings panel (off until opened) whose list field holds its rows top to bottom, each made by its maker
        // with its key, and "default" (reset) last.
        private static T Panel<T>(Transform parent, string listField, params (Func<Transform, string, float, SelectableUI> make, string key)[] rows)
            where T : SettingUIBase
        {
            GameObject go = Ui.Panel(typeof(T).Name, parent, false);
            T ui = go.AddComponent<T>();
            List<SelectableUI> list = new List<SelectableUI>();
            for (int i = 0; i < rows.Length; i++)
            {
                list.Add(rows[i].make(go.transform, rows[i].key, 300f - i * 100f));
            }
            list.Add(Reset(go.transform));
            Wiring.Set(ui, listField, list);
            return ui;
        }

        private static OutGameButtonUI Reset(Transform parent)
        {
            return Ui.Button(parent, "default", "UI_Option_Default", 200f, -300f);
        }

        // A button whose text the settings command writes (a value such as a resolution or "50%").
        private static OutGameButtonUI Value(Transform parent, string key, float y)
        {
            return Ui.Button(parent, key, null, 200f, y);
        }

        // Story mode's toggle in its own row, which the panel hides when story mode is not offered.
        private static OutGameButtonUI StoryRow(Transform parent, string key, float y)
        {
            return Toggle(Wiring.MakeUI("StoryModeRow", parent).transform, key, y);
        }

        // A rebinding panel (KeyboardBindingUI or GamePadBindingUI): per action a row of its two slots, each a
        // button with a RebindActionUI drawing its key as an icon, and the row's warning; reset below.
        private static T Bindings<T>(Transform parent, string[] actions, bool isGamePad) where T : SettingUIBase
        {
            GameObject go = Ui.Panel(typeof(T).Name, parent, false);
            T ui = go.AddComponent<T>();
            ResetKeySettings reset = go.AddComponent<ResetKeySettings>();
            GameObject rows = Wiring.MakeUI("Rows", go.transform);
            List<OutGameButtonUI> buttons = new List<OutGameButtonUI>();
            List<Image> warnings = new List<Image>();
            for (int row = 0; row < actions.Length; row++)
            {
                float y = 300f - row * 100f;
                for (int slot = 0; slot < 2; slot++)
                {
                    buttons.Add(Slot(rows.transform, reset, actions[row], slot, 100f + slot * 350f, y));
                }
                Image warning = Wiring.MakeUI("Warning_" + actions[row], rows.transform).AddComponent<Image>();
                warning.color = Color.clear;
                warnings.Add(warning);
            }
            RebindActionPannelUI panel = new RebindActionPannelUI { warningObj = warnings };
            Wiring.Set(panel, "outGameButtons", buttons);
            Wiring.Set(panel, "isGamePad", isGamePad);
            Wiring.Set(panel, "pannelObject", rows);
            Wiring.Set(ui, "pannelUI", panel);
            Wiring.Set(ui, "resetKeySettings", reset);
            Wiring.Set(ui, "defaultButton", Reset(go.transform));
            return ui;
        }

        private static OutGameButtonUI Slot(Transform parent, ResetKeySettings reset, string action, int slot, float x, float y)
        {
            OutGameButtonUI button = Ui.Button(parent, action + "_" + slot, null, x, y);
            RebindActionUI rebind = button.gameObject.AddComponent<RebindActionUI>();
            Wiring.Set(rebind, "actionName", action);
            Wiring.Set(rebind, "slotIndex", slot);
            Wiring.Set(rebind, "bindingDisplayNameText", button.buttonText);
            Wiring.Set(rebind, "resetKeySettings", reset);
            Wiring.Set(rebind, "useKeyIcon", true);
            Wiring.Set(rebind, "keyIconParent", Wiring.MakeUI("KeyIcon", button.transform).transform);
            GameObject mark = Wiring.MakeUI("SelectedMark", button.transform);
            mark.SetActive(false);
            Wiring.Set(rebind, "selectedMarkObject", mark);
            return button;
        }

        // A button whose text shows On (state 0) or Off (state 1).
        private static OutGameButtonUI Toggle(Transform parent, string key, float y)
        {
            OutGameButtonUI button = Value(parent, key, y);
            LocalizedMultiStateTextUI states = button.gameObject.AddComponent<LocalizedMultiStateTextUI>();
            states.TextMeshProUGUI = button.buttonText;
            states.LocalizedStates = new[] { Ui.Localized("UI_Option_On"), Ui.Localized("UI_Option_Off") };
            return button;
        }

        private static SelectableSliderUI Slider(Transform parent, string key, float y)
        {
            GameObject go = Wiring.MakeUI(key, parent);
            RectTransform rect = go.GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(300f, 60f);
            rect.anchoredPosition = new Vector2(200f, y);
            SelectableSliderUI slider = go.AddComponent<SelectableSliderUI>();
            slider.Key = key;
            Wiring.Set(slider, "selectRect", rect);
            slider.backGroundImg = go.AddComponent<Image>();
            slider.slider = Wiring.MakeUI("Slider", go.transform).AddComponent<Slider>();
            slider.fillImg = Wiring.MakeUI("Fill", slider.slider.transform).AddComponent<Image>();
            slider.handleImg = Wiring.MakeUI("Handle", slider.slider.transform).AddComponent<Image>();
            slider.valueText = Ui.Label(go.transform, "Value", null);
            return slider;
        }
    }
}
