// Stand-in for the Input System's controls: a tree of named controls on a device holding the values the feed sets,
// with this frame's and last frame's value so presses and releases can be told apart.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> childList = new List<InputControl>();
        internal string[] aliasList = Array.Empty<string>();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public string shortDisplayName { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public bool noisy { get; internal set; }
        public bool synthetic { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;
        public virtual string layout => LayoutOf(GetType());

        public virtual float EvaluateMagnitude() => -1f;

        public bool IsActuated(float threshold = 0f)
        {
            float magnitude = EvaluateMagnitude();
            return magnitude > 0f && magnitude >= threshold;
        }

        public override string ToString() => layout + ":" + path;

        internal virtual void Sync()
        {
        }

        // Path relative to the device, e.g. "leftStick/x".
        internal string localPath => parent == null ? "" : parent.parent == null ? name : parent.localPath + "/" + name;

        internal bool IsOfLayout(string layoutName)
        {
            for (var type = GetType(); type != null && type != typeof(InputControl); type = type.BaseType)
            {
                if (string.Equals(LayoutOf(type), layoutName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        internal static string LayoutOf(Type type)
        {
            string typeName = type.Name;
            int tick = typeName.IndexOf('`');
            if (tick >= 0)
            {
                typeName = typeName.Substring(0, tick);
            }
            return typeName.EndsWith("Control") ? typeName.Substring(0, typeName.Length - 7) : typeName;
        }

        internal T Add<T>(T child, string childName, string display, string shortName = null, params string[] childAliases) where T : InputControl
        {
            child.name = childName;
            child.displayName = display;
            child.shortDisplayName = shortName;
            child.aliasList = childAliases;
            child.parent = this;
            childList.Add(child);
            return child;
        }
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float current;
        internal float previous;

        public override float ReadValue() => current;

        public override float EvaluateMagnitude() => Mathf.Abs(current);
    }

    public class ButtonControl : AxisControl
    {
        public float pressPoint = -1f;

        public float pressPointOrDefault => pressPoint > 0f ? pressPoint : InputSystem.settings.defaultButtonPressPoint;
        public bool isPressed => current >= pressPointOrDefault;
        public bool wasPressedThisFrame => previous < pressPointOrDefault && current >= pressPointOrDefault;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; }
        public AxisControl y { get; }

        public Vector2Control()
        {
            x = Add(new AxisControl(), "x", "X");
            y = Add(new AxisControl(), "y", "Y");
        }

        public override Vector2 ReadValue() => new Vector2(x.current, y.current);

        public override float EvaluateMagnitude() => ReadValue().magnitude;

        internal virtual void Set(Vector2 value)
        {
            x.current = value.x;
            y.current = value.y;
        }
    }

    // A stick reads through the default stick dead zone, as a real pad's sticks do; its up/down/left/right follow x and y.
    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public StickControl()
        {
            up = Add(new ButtonControl(), "up", "Up");
            down = Add(new ButtonControl(), "down", "Down");
            left = Add(new ButtonControl(), "left", "Left");
            right = Add(new ButtonControl(), "right", "Right");
        }

        public override Vector2 ReadValue()
        {
            var settings = InputSystem.settings;
            return InputProcessors.StickDeadzone(base.ReadValue(), settings.defaultDeadzoneMin, settings.defaultDeadzoneMax);
        }

        internal override void Sync()
        {
            up.current = Mathf.Max(0f, y.current);
            down.current = Mathf.Max(0f, -y.current);
            left.current = Mathf.Max(0f, -x.current);
            right.current = Mathf.Max(0f, x.current);
        }
    }

    // A d-pad is four buttons; x and y follow them.
    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public DpadControl()
        {
            up = Add(new ButtonControl(), "up", "Up");
            down = Add(new ButtonControl(), "down", "Down");
            left = Add(new ButtonControl(), "left", "Left");
            right = Add(new ButtonControl(), "right", "Right");
        }

        internal override void Set(Vector2 value)
        {
            up.current = value.y > 0f ? 1f : 0f;
            down.current = value.y < 0f ? 1f : 0f;
            left.current = value.x < 0f ? 1f : 0f;
            right.current = value.x > 0f ? 1f : 0f;
        }

        internal override void Sync()
        {
            // A diagonal is not normalized here: up plus right gives (1, 1), of length about 1.41,
            // whereas Unity's d-pad reads about (0.71, 0.71).
            x.current = right.current - left.current;
            y.current = up.current - down.current;
        }
    }
}
