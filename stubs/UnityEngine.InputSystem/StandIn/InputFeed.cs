// Stand-in plumbing for the Input System: the feed through which the start's input script and the tests set controls
// ("<Keyboard>/space" "1", "<Gamepad>/leftStick" "0.5,-1", "<Mouse>/position" "640,360"). Values queued here land at the
// next frame's EarlyUpdate, before any script runs; then actions update and interactive rebinds look for their match.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.InputSystem.Controls;
using UnityEngine.StandIn;

namespace UnityEngine.InputSystem.StandIn
{
    public static class InputFeed
    {
        private static readonly List<KeyValuePair<string, string>> queue = new List<KeyValuePair<string, string>>();

        // value: "1"/"0" (or "true"/"false") for buttons and axes, "x,y" for sticks, d-pads, position, delta and scroll.
        public static void Set(string controlPath, string value)
        {
            queue.Add(new KeyValuePair<string, string>(controlPath, value));
        }

        [LoopHook(LoopPhase.Reset)]
        public static void ResetWorld()
        {
            queue.Clear();
            InputActionRebindingExtensions.RebindingOperation.active.Clear();
            InputSystem.ResetWorld();
        }

        [LoopHook(LoopPhase.EarlyUpdate)]
        public static void Update()
        {
            double now = Time.unscaledTime;
            foreach (var device in InputSystem.deviceList)
            {
                device.BeginFrame();
            }
            var events = queue.ToArray();
            queue.Clear();
            foreach (var e in events)
            {
                Apply(e.Key, e.Value, now);
            }
            foreach (var action in InputSystem.enabledActions.ToArray())
            {
                action.Evaluate(now);
            }
            foreach (var operation in InputActionRebindingExtensions.RebindingOperation.active.ToArray())
            {
                operation.Tick(now);
            }
        }

        private static void Apply(string path, string text, double now)
        {
            var found = InputControlPath.Resolve(path);
            if (found.Count == 0)
            {
                Debug.LogWarning("[InputFeed] no control at " + path);
                return;
            }
            var control = found[0];
            var device = control.device;
            var before = device.Snapshot();
            var vector = ParseVector(text);
            if (control is Vector2Control vectorControl)
            {
                vectorControl.Set(vector);
            }
            else if (control is AxisControl axis)
            {
                axis.current = vector.x;
            }
            device.SyncAll();
            device.MakeCurrent();
            device.lastUpdateTime = now;

            // Interactive rebinds see each control this event moved; a consumed event is taken back when suppressed.
            var operations = InputActionRebindingExtensions.RebindingOperation.active;
            if (operations.Count == 0)
            {
                return;
            }
            var after = device.Snapshot();
            var moved = new List<InputControl>();
            foreach (var candidate in device.all)
            {
                if (Moved(device, candidate, before, after))
                {
                    moved.Add(candidate);
                }
            }
            bool suppress = false;
            foreach (var operation in operations.ToArray())
            {
                foreach (var candidate in moved)
                {
                    if (operation.completed || operation.canceled)
                    {
                        break;
                    }
                    suppress |= operation.Offer(candidate);
                }
            }
            if (suppress)
            {
                device.Restore(before);
                device.SyncAll();
            }
        }

        private static bool Moved(InputDevice device, InputControl control, float[] before, float[] after)
        {
            if (control is AxisControl axis)
            {
                int index = device.axes.IndexOf(axis);
                return before[index] != after[index];
            }
            foreach (var child in control.childList)
            {
                if (Moved(device, child, before, after))
                {
                    return true;
                }
            }
            return false;
        }

        private static Vector2 ParseVector(string text)
        {
            text = (text ?? "").Trim();
            if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
            {
                return new Vector2(1f, 0f);
            }
            if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
            {
                return Vector2.zero;
            }
            var parts = text.Split(',');
            float x = float.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture);
            float y = parts.Length > 1 ? float.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture) : 0f;
            return new Vector2(x, y);
        }
    }
}
