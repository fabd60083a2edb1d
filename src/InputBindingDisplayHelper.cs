/*
 * Turns an Input System binding path into a short label for on-screen prompts. The device tag in
 * the path picks the branch. Keyboard keys are upper-cased, mouse buttons map to abbreviations,
 * and gamepad buttons map to Xbox- or PlayStation-style names chosen from the class of the current
 * gamepad. Any other path falls back to the Input System's human-readable form with the device
 * omitted. Each device branch first cuts the path down to the text after its last slash.
 */
using UnityEngine.InputSystem;

    public static class InputBindingDisplayHelper
    {
        public static string GetDisplayString(string bindingPath, bool isGamepad)
        {
            // A null or empty path yields "-" instead of an empty label.
            if (string.IsNullOrEmpty(bindingPath))
            {
                return "-";
            }

            // 키보드
            if (bindingPath.Contains("<Keyboard>"))
            {
                // Example: "<Keyboard>/space" gives "space", which is returned as "SPACE".
                string keyName = ExtractControlName(bindingPath);
                return keyName.ToUpperInvariant();
            }

            // 마우스
            if (bindingPath.Contains("<Mouse>"))
            {
                string button = ExtractControlName(bindingPath);
                return GetMouseButtonDisplayName(button);
            }

            // 게임패드
            if (bindingPath.Contains("<Gamepad>"))
            {
                string button = ExtractControlName(bindingPath);
                GamepadType gamepadType = DetectGamepadType();
                return GetGamepadButtonDisplayName(button, gamepadType);
            }

            // 기본 변환
            return InputControlPath.ToHumanReadableString(
                bindingPath,
                InputControlPath.HumanReadableStringOptions.OmitDevice
            );
        }

        /// <summary>
        /// Returns the text after the last slash, so "&lt;Mouse&gt;/leftButton" gives "leftButton".
        /// When there is no slash, or the slash is the final character, the whole path comes back
        /// unchanged.
        /// </summary>
        private static string ExtractControlName(string bindingPath)
        {
            int lastSlash = bindingPath.LastIndexOf('/');
            if (lastSlash >= 0 && lastSlash < bindingPath.Length - 1)
            {
                return bindingPath.Substring(lastSlash + 1);
            }
            return bindingPath;
        }

        private static GamepadType DetectGamepadType()
        {
            // With no current gamepad, Generic is returned, and Generic uses the Xbox-style
            // labels.
            var gamepad = Gamepad.current;
            if (gamepad == null) return GamepadType.Generic;

            // Matching is by substring on the lower-cased runtime class name of the device. The
            // PlayStation test runs first, so a name that contains both "playstation" and "xbox"
            // is classed as PlayStation.
            string layoutName = gamepad.GetType().Name.ToLower();

            if (layoutName.Contains("dualshock") || layoutName.Contains("playstation"))
                return GamepadType.PlayStation;

            if (layoutName.Contains("xbox") || layoutName.Contains("xinput"))
                return GamepadType.Xbox;

            if (layoutName.Contains("switch"))
                return GamepadType.Switch;

            return GamepadType.Generic;
        }

        /// <summary>
        /// Any mouse control not listed falls back to its upper-cased control name.
        /// </summary>
        private static string GetMouseButtonDisplayName(string controlName)
        {
            switch (controlName)
            {
                case "leftButton": return "LMB";
                case "rightButton": return "RMB";
                case "middleButton": return "MMB";
                case "forwardButton": return "MB4";
                case "backButton": return "MB5";
                case "scroll/up": return "Scroll Up";
                case "scroll/down": return "Scroll Down";
                default: return controlName.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Generic shares the Xbox table. Switch, like any other type, falls through to the final
        /// return, as does any name missing from a table, and gets the raw control name.
        /// </summary>
        private static string GetGamepadButtonDisplayName(string controlName, GamepadType gamepadType)
        {
            // Xbox 스타일
            if (gamepadType == GamepadType.Xbox || gamepadType == GamepadType.Generic)
            {
                switch (controlName)
                {
                    case "buttonSouth": return "A";
                    case "buttonEast": return "B";
                    case "buttonWest": return "X";
                    case "buttonNorth": return "Y";
                    case "leftShoulder": return "LB";
                    case "rightShoulder": return "RB";
                    case "leftTrigger": return "LT";
                    case "rightTrigger": return "RT";
                    case "leftStickPress": return "L3";
                    case "rightStickPress": return "R3";
                    case "start": return "Start";
                    case "select": return "Back";
                    case "dpad/up": return "D-Pad Up";
                    case "dpad/down": return "D-Pad Down";
                    case "dpad/left": return "D-Pad Left";
                    case "dpad/right": return "D-Pad Right";
                    default: return controlName;
                }
            }

            // PlayStation 스타일
            if (gamepadType == GamepadType.PlayStation)
            {
                // The face buttons use the same positional names as the Xbox table; only the
                // labels differ, while the stick-press and d-pad labels are the same in both
                // tables.
                switch (controlName)
                {
                    case "buttonSouth": return "Cross";
                    case "buttonEast": return "Circle";
                    case "buttonWest": return "Square";
                    case "buttonNorth": return "Triangle";
                    case "leftShoulder": return "L1";
                    case "rightShoulder": return "R1";
                    case "leftTrigger": return "L2";
                    case "rightTrigger": return "R2";
                    case "leftStickPress": return "L3";
                    case "rightStickPress": return "R3";
                    case "start": return "Options";
                    case "select": return "Share";
                    case "dpad/up": return "D-Pad Up";
                    case "dpad/down": return "D-Pad Down";
                    case "dpad/left": return "D-Pad Left";
                    case "dpad/right": return "D-Pad Right";
                    default: return controlName;
                }
            }

            return controlName;
        }
    }
