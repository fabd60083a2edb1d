// Stands in for the key icons made in the editor: NoticeViewIconData (a sprite per key name as the Input System
// shows it, one table for the keyboard and mouse, one for the gamepad) and the "KeybindingNotice" prefab
// (KeyIconDisplay with its icon image) that the rebinding rows show their key with. Each sprite is named
// "Key_<name>" (keyboard) or "Pad_<name>" (gamepad), so a test or a log can tell which key an icon stands for.
using UnityEngine;
using UnityEngine.AddressableAssets.StandIn;
using UnityEngine.UI;

namespace Start.Assets
{
    public static class KeyIcons
    {
        private static readonly string[] KeyboardNames =
        {
            "Space", "Enter", "Escape", "Tab", "Left Shift", "LMB", "RMB", "A", "B", "C", "D", "E", "F", "G", "Q", "R",
            "S", "V", "W", "X", "Z", "Up Arrow", "Down Arrow", "Left Arrow", "Right Arrow"
        };
        private static readonly string[] GamepadNames = { "A", "B", "X", "Y", "LB", "RB", "LT", "RT", "LS", "RS", "Start", "Select" };

        public static NoticeViewIconData Icons { get; private set; }

        // Called inside KeyedAssets' asset build.
        public static void Register()
        {
            NoticeViewIconData icons = Icons = ScriptableObject.CreateInstance<NoticeViewIconData>();
            icons.name = "NoticeViewIconData";
            foreach (string name in KeyboardNames)
            {
                icons.keyboardIconDictionary[name] = Icon("Key_" + name);
            }
            foreach (string name in GamepadNames)
            {
                icons.gamepadIconDictionary[name] = Icon("Pad_" + name);
            }
            AddressableRegistry.Register("NoticeViewIconData", icons);

            GameObject notice = new GameObject("KeybindingNotice", typeof(RectTransform));
            KeyIconDisplay display = notice.AddComponent<KeyIconDisplay>();
            Image image = Wiring.MakeUI("Icon", notice.transform).AddComponent<Image>();
            Wiring.Set(display, "iconImage", image);
            AddressableRegistry.Register("KeybindingNotice", notice);
        }

        // The image that DeviceBindingImage draws the key of the Player map's action on, for the device in use.
        public static DeviceBindingImage Hint(Transform parent, string actionName)
        {
            GameObject go = Wiring.MakeUI("Hint_" + actionName, parent);
            go.AddComponent<Image>();
            DeviceBindingImage hint = go.AddComponent<DeviceBindingImage>();
            Wiring.Set(hint, "actionName", actionName);
            Wiring.Set(hint, "actionMapType", ActionMapType.Player);
            return hint;
        }

        private static Sprite Icon(string name)
        {
            Sprite sprite = Profiles.Blank();
            sprite.name = name;
            return sprite;
        }
    }
}
