// Key rebinding on the keyboard and gamepad panels (conflicts, warnings, saved overrides,
// default) and the key icons that follow the device in use.
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class KeyBindingTests : SettingsTest
    {
        // Escape ends a rebind and nothing else. KB_Jump's first slot takes C, which KB_StrongAttack loses (both its
        // slots empty: warning, no leaving). The override comes back after a restart; "default" (the last row) puts
        // every key back, also after one.
        [Fact]
        public void ARebindTakesTheNextKeyAndIsSavedUntilDefault()
        {
            Assert.True(GameWorld.Boot());
            KeyboardBindingUI keyboard = Options<KeyboardBindingUI>(3);
            Keys("enter", "escape");
            Assert.Equal("<Keyboard>/space", KeyPath("KB_Jump"));
            Assert.Same(keyboard, Top);
            Keys("enter", "c");
            Assert.Equal(("<Keyboard>/c", ""), (KeyPath("KB_Jump"), KeyPath("KB_StrongAttack")));
            Assert.Equal(("Key_C", null), (Icon(keyboard, "KB_Jump_0"), Icon(keyboard, "KB_StrongAttack_0")));
            Assert.Equal(Color.white, Warning(keyboard, "KB_StrongAttack"));
            Keys("escape");
            Assert.Same(keyboard, Top);

            Assert.True(GameWorld.Boot());
            Assert.Equal("<Keyboard>/c", KeyPath("KB_Jump"));
            keyboard = Options<KeyboardBindingUI>(3);
            Assert.Equal("Key_C", Icon(keyboard, "KB_Jump_0"));
            Keys("downArrow", "downArrow", "downArrow", "downArrow", "enter");
            Assert.Equal(("<Keyboard>/space", "<Keyboard>/c"), (KeyPath("KB_Jump"), KeyPath("KB_StrongAttack")));
            Assert.Equal(("Key_Space", "Key_C"), (Icon(keyboard, "KB_Jump_0"), Icon(keyboard, "KB_StrongAttack_0")));
            Assert.Equal(Color.clear, Warning(keyboard, "KB_StrongAttack"));
            Keys("escape");
            Assert.IsType<OptionUI>(Top);

            Assert.True(GameWorld.Boot());
            Assert.Equal("<Keyboard>/space", KeyPath("KB_Jump"));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // A gamepad row rebinds only while the gamepad is the device in use: enter on the keyboard starts nothing,
        // the gamepad's submit does; GP_Jump takes X (west), which GP_Attack loses.
        [Fact]
        public void TheGamepadPanelRebindsOnlyWithTheGamepadInUse()
        {
            Assert.True(GameWorld.Boot());
            GamePadBindingUI gamepad = Options<GamePadBindingUI>(4);
            Keys("enter");
            Pad("buttonWest");
            Assert.Equal("<Gamepad>/buttonSouth", KeyPath("GP_Jump", true));

            Pad("buttonSouth");
            Pad("buttonWest");
            Assert.Equal(("<Gamepad>/buttonWest", ""), (KeyPath("GP_Jump", true), KeyPath("GP_Attack", true)));
            Assert.Equal(("Pad_X", null), (Icon(gamepad, "GP_Jump_0"), Icon(gamepad, "GP_Attack_0")));
            Assert.Equal(Color.white, Warning(gamepad, "GP_Attack"));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The HUD's interact hint draws F while the keyboard is in use, the gamepad's B once the stick moves, and F
        // again once the mouse does.
        [Fact]
        public void KeyIconsFollowTheDeviceInUse()
        {
            Play();
            Image hint = Find<DeviceBindingImage>().GetComponent<Image>();
            Assert.Equal("Key_F", hint.sprite.name);
            GameWorld.Feed("<Gamepad>/leftStick", "0.8,0");
            GameWorld.Run(2);
            GameWorld.Feed("<Gamepad>/leftStick", "0,0");
            GameWorld.Run(2);
            Assert.Equal(InputDeviceType.Gamepad, Game.InputManager.CurrentUsedDeviceType);
            Assert.Equal("Pad_B", hint.sprite.name);
            GameWorld.Feed("<Mouse>/position", "900,500");
            GameWorld.Run(2);
            Assert.Equal("Key_F", hint.sprite.name);
            Assert.Equal(0, Engine.ErrorCount);
        }

        private static void Pad(string button)
        {
            GameWorld.Press("<Gamepad>/" + button);
            GameWorld.Run(8);
        }

        private static string KeyPath(string action, bool isGamepad = false)
        {
            return Game.InputManager.GetBindingPath(action, isGamepad, 0, null);
        }

        // The sprite of a row's key icon, null when none is shown.
        private static string Icon(SettingUIBase panel, string row)
        {
            Image icon = panel.transform.Find("Rows/" + row + "/KeyIcon").GetComponentsInChildren<Image>(true).Last();
            return icon.enabled ? icon.sprite.name : null;
        }

        private static Color Warning(SettingUIBase panel, string action)
        {
            return panel.transform.Find("Rows/Warning_" + action).GetComponent<Image>().color;
        }
    }
}
