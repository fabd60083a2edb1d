// Stand-in for the Input System's InputControlPath: control paths such as "<Gamepad>/leftStick/x" or "/Keyboard/space"
// resolved against the devices present, matched, and turned into display strings ("Space [Keyboard]").
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.InputSystem
{
    public static class InputControlPath
    {
        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2
        }

        private static readonly Dictionary<string, List<InputControl>> cache = new Dictionary<string, List<InputControl>>();

        public static string ToHumanReadableString(string path, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            return ToHumanReadableString(path, out _, out _, options, control);
        }

        public static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath,
            HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (!Parse(path, out var layout, out var deviceName, out var segments))
            {
                return path ?? "";
            }
            deviceLayoutName = layout ?? deviceName;
            controlPath = string.Join("/", segments);
            if (layout == "*")
            {
                deviceLayoutName = null;
            }

            // Names come from a present device of that layout; an unknown layout falls back to the path's own words.
            InputDevice sample = null;
            foreach (var device in InputSystem.deviceList)
            {
                if (DeviceMatches(device, layout, deviceName))
                {
                    sample = device;
                    break;
                }
            }
            var parts = new List<string>();
            InputControl node = sample;
            foreach (var segment in segments)
            {
                InputControl next = null;
                if (node != null)
                {
                    var found = FindChildren(node, new[] { segment }, 0);
                    next = found.Count > 0 ? found[0] : null;
                }
                if (next != null)
                {
                    bool useShort = (options & HumanReadableStringOptions.UseShortNames) != 0 && !string.IsNullOrEmpty(next.shortDisplayName);
                    parts.Add(useShort ? next.shortDisplayName : next.displayName);
                }
                else
                {
                    parts.Add(segment.StartsWith("{") ? segment.Trim('{', '}') : Words(segment));
                }
                node = next;
            }
            string text = string.Join("/", parts);
            if ((options & HumanReadableStringOptions.OmitDevice) != 0)
            {
                return text;
            }
            string deviceText = layout == "*" ? "Any" : (layout ?? deviceName);
            return text.Length == 0 ? deviceText : text + " [" + deviceText + "]";
        }

        // True when the control, or one of its parents (e.g. the whole device for "<Mouse>"), is named by the path.
        internal static bool Covers(string path, InputControl control)
        {
            var found = Resolve(path);
            for (var node = control; node != null; node = node.parent)
            {
                if (found.Contains(node))
                {
                    return true;
                }
            }
            return false;
        }

        internal static List<InputControl> Resolve(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return new List<InputControl>();
            }
            if (cache.TryGetValue(path, out var result))
            {
                return result;
            }
            result = new List<InputControl>();
            if (Parse(path, out var layout, out var deviceName, out var segments))
            {
                foreach (var device in InputSystem.deviceList)
                {
                    if (DeviceMatches(device, layout, deviceName))
                    {
                        result.AddRange(segments.Length == 0 ? new List<InputControl> { device } : FindChildren(device, segments, 0));
                    }
                }
            }
            cache[path] = result;
            return result;
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        internal static List<InputControl> FindChildren(InputControl node, string[] segments, int index)
        {
            var result = new List<InputControl>();
            string segment = segments[index];
            foreach (var child in node.childList)
            {
                if (!SegmentMatches(child, segment))
                {
                    continue;
                }
                if (index == segments.Length - 1)
                {
                    result.Add(child);
                }
                else
                {
                    result.AddRange(FindChildren(child, segments, index + 1));
                }
            }
            return result;
        }

        // "leftShift" -> "Left Shift", "numpad1" -> "Numpad 1".
        internal static string Words(string name)
        {
            var text = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool boundary = i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(name[i - 1])));
                if (boundary)
                {
                    text.Append(' ');
                }
                text.Append(i == 0 ? char.ToUpperInvariant(c) : c);
            }
            return text.ToString();
        }

        private static bool SegmentMatches(InputControl control, string segment)
        {
            // A usage segment such as {Submit} is compared here as plain text against names and
            // aliases, so it matches no control; the Input System matches such a segment against
            // each control's usages.
            if (segment == "*" || string.Equals(control.name, segment, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            foreach (var alias in control.aliasList)
            {
                if (string.Equals(alias, segment, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool DeviceMatches(InputDevice device, string layout, string deviceName)
        {
            if (layout != null)
            {
                return layout == "*" || device.MatchesLayout(layout);
            }
            return string.Equals(device.name, deviceName, StringComparison.OrdinalIgnoreCase);
        }

        // "<Layout>{usage}/a/b", "/DeviceName/a/b" or "*/a/b".
        private static bool Parse(string path, out string layout, out string deviceName, out string[] segments)
        {
            layout = null;
            deviceName = null;
            segments = Array.Empty<string>();
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string rest;
            if (path[0] == '<')
            {
                int close = path.IndexOf('>');
                if (close < 0)
                {
                    return false;
                }
                layout = path.Substring(1, close - 1);
                rest = path.Substring(close + 1);
                // The usage in braces is skipped, so every device of the layout matches; the Input
                // System also requires the device to carry that usage.
                if (rest.StartsWith("{"))
                {
                    int usageEnd = rest.IndexOf('}');
                    rest = usageEnd < 0 ? "" : rest.Substring(usageEnd + 1);
                }
            }
            else if (path[0] == '*')
            {
                layout = "*";
                rest = path.Substring(1);
            }
            else
            {
                string trimmed = path.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                deviceName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                rest = slash < 0 ? "" : trimmed.Substring(slash);
            }
            segments = rest.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return true;
        }
    }
}
