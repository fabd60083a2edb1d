// Stand-in for the Input System's processors and interactions: "name(param=value,...)" lists on actions and bindings,
// applying axisDeadzone, stickDeadzone, normalize, invert, scale and clamp, and the press, hold and tap interactions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Empty here; the Input System's interface declares Process and Reset, which each interaction
    /// implements.
    /// </summary>
    public interface IInputInteraction
    {
    }

    internal struct NameAndParameters
    {
        public string name;
        public Dictionary<string, string> parameters;

        public float Get(string key, float fallback)
        {
            return parameters.TryGetValue(key, out var text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
                ? value : fallback;
        }
    }

    internal static class InputProcessors
    {
        // Splits "a(x=1,y=2),b;c" at the commas and semicolons outside parentheses.
        internal static List<NameAndParameters> ParseList(string spec)
        {
            var list = new List<NameAndParameters>();
            if (string.IsNullOrWhiteSpace(spec))
            {
                return list;
            }
            int depth = 0;
            int start = 0;
            for (int i = 0; i <= spec.Length; i++)
            {
                char c = i < spec.Length ? spec[i] : ',';
                depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                if (depth == 0 && (c == ',' || c == ';'))
                {
                    string item = spec.Substring(start, i - start).Trim();
                    if (item.Length > 0)
                    {
                        list.Add(ParseOne(item));
                    }
                    start = i + 1;
                }
            }
            return list;
        }

        internal static NameAndParameters ParseOne(string item)
        {
            var result = new NameAndParameters { parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) };
            int open = item.IndexOf('(');
            result.name = (open < 0 ? item : item.Substring(0, open)).Trim();
            if (open >= 0)
            {
                string inner = item.Substring(open + 1).TrimEnd(')');
                foreach (var pair in inner.Split(','))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                    {
                        result.parameters[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
                    }
                }
            }
            return result;
        }

        internal static Vector2 Apply(string spec, Vector2 value, bool isVector)
        {
            var settings = InputSystem.settings;
            foreach (var p in ParseList(spec))
            {
                // A name not listed below is skipped silently here; the Input System raises an
                // error for a processor name it has not registered.
                switch (p.name.ToLowerInvariant())
                {
                    case "axisdeadzone":
                        float min = p.Get("min", settings.defaultDeadzoneMin);
                        float max = p.Get("max", settings.defaultDeadzoneMax);
                        value = new Vector2(AxisDeadzone(value.x, min, max), isVector ? AxisDeadzone(value.y, min, max) : value.y);
                        break;
                    case "stickdeadzone":
                        value = StickDeadzone(value, p.Get("min", settings.defaultDeadzoneMin), p.Get("max", settings.defaultDeadzoneMax));
                        break;
                    case "invert":
                        value = -value;
                        break;
                    case "invertvector2":
                        value = new Vector2(p.Get("invertX", 1f) != 0f ? -value.x : value.x, p.Get("invertY", 1f) != 0f ? -value.y : value.y);
                        break;
                    case "scale":
                        value *= p.Get("factor", 1f);
                        break;
                    case "scalevector2":
                        value = new Vector2(value.x * p.Get("x", 1f), value.y * p.Get("y", 1f));
                        break;
                    case "normalize":
                    case "normalizevector2":
                        if (isVector)
                        {
                            value = value.magnitude > 0f ? value.normalized : value;
                        }
                        else
                        {
                            float lo = p.Get("min", 0f);
                            float hi = p.Get("max", 1f);
                            value.x = hi != lo ? (value.x - lo) / (hi - lo) : value.x;
                        }
                        break;
                    case "clamp":
                        value.x = Mathf.Clamp(value.x, p.Get("min", 0f), p.Get("max", 0f));
                        break;
                }
            }
            return value;
        }

        internal static float AxisDeadzone(float value, float min, float max)
        {
            float size = Mathf.Abs(value);
            if (size < min)
            {
                return 0f;
            }
            if (size > max)
            {
                return Mathf.Sign(value);
            }
            return Mathf.Sign(value) * (size - min) / (max - min);
        }

        internal static Vector2 StickDeadzone(Vector2 value, float min, float max)
        {
            float size = value.magnitude;
            float scaled = AxisDeadzone(size, min, max);
            return scaled == 0f ? Vector2.zero : value * (scaled / size);
        }

        internal static IInputInteraction CreateInteraction(string spec)
        {
            var list = ParseList(spec);
            if (list.Count == 0)
            {
                return null;
            }
            // Only the first interaction in the list is built; the Input System gives a binding or
            // action every interaction listed.
            var p = list[0];
            switch (p.name.ToLowerInvariant())
            {
                case "hold":
                    return new Interactions.HoldInteraction { duration = p.Get("duration", 0f), pressPoint = p.Get("pressPoint", 0f) };
                case "tap":
                    return new Interactions.TapInteraction { duration = p.Get("duration", 0f), pressPoint = p.Get("pressPoint", 0f) };
                case "press":
                    return new Interactions.PressInteraction
                    {
                        behavior = (Interactions.PressBehavior)(int)p.Get("behavior", 0f),
                        pressPoint = p.Get("pressPoint", 0f)
                    };
                // An unknown name yields null here, where the Input System reports an unregistered
                // interaction as an error.
                default:
                    return null;
            }
        }
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    public enum PressBehavior
    {
        PressOnly = 0,
        ReleaseOnly = 1,
        PressAndRelease = 2
    }

    public class PressInteraction : IInputInteraction
    {
        public float pressPoint;
        public PressBehavior behavior;
    }

    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
    }

    public class TapInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;
    }
}
