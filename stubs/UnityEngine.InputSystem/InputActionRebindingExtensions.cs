// Stand-in for the Input System's InputActionRebindingExtensions: binding lookup and display strings, binding
// overrides (applied, removed, saved and loaded as JSON) and interactive rebinding completed by the next control actuated.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            var list = action.bindings;
            for (int i = 0; i < list.Count; i++)
            {
                if (bindingMask.Matches(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetBindingIndex(this InputAction action, string group = null, string path = null)
        {
            return action.GetBindingIndex(new InputBinding { groups = group, path = path });
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputBinding.DisplayStringOptions options = default)
        {
            return action.GetBindingDisplayString(bindingIndex, out _, out _, options);
        }

        // A composite shows its parts in the composite's own format, e.g. "W/A/S/D" or "Q/E".
        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath,
            InputBinding.DisplayStringOptions options = default)
        {
            var list = action.bindings;
            var binding = list[bindingIndex];
            deviceLayoutName = null;
            controlPath = null;
            if (!binding.isComposite)
            {
                return binding.ToDisplayString(out deviceLayoutName, out controlPath, options);
            }
            var parts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var order = new List<string>();
            for (int i = bindingIndex + 1; i < list.Count && list[i].isPartOfComposite; i++)
            {
                string partName = list[i].name ?? "";
                if (!parts.ContainsKey(partName))
                {
                    parts[partName] = new List<string>();
                    order.Add(partName);
                }
                string text = list[i].ToDisplayString(options);
                if (text.Length > 0)
                {
                    parts[partName].Add(text);
                }
            }
            string Part(string key) => parts.TryGetValue(key, out var texts) ? string.Join("|", texts) : "";
            switch (InputProcessors.ParseOne(binding.effectivePath ?? "").name.ToLowerInvariant())
            {
                case "2dvector":
                case "dpad":
                    return Part("up") + "/" + Part("left") + "/" + Part("down") + "/" + Part("right");
                case "1daxis":
                case "axis":
                    return Part("negative") + "/" + Part("positive");
                case "onemodifier":
                case "buttonwithonemodifier":
                    return Part("modifier") + "+" + Part("binding") + Part("button");
                default:
                    return string.Join("/", order.Select(Part));
            }
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            Edit(action, bindingIndex, b =>
            {
                b.overridePath = bindingOverride.overridePath;
                b.overrideInteractions = bindingOverride.overrideInteractions;
                b.overrideProcessors = bindingOverride.overrideProcessors;
                return b;
            });
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            Edit(action, bindingIndex, b =>
            {
                b.overridePath = path;
                return b;
            });
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (var map in MapsOf(actions))
            {
                for (int i = 0; i < map.bindingList.Count; i++)
                {
                    map.bindingList[i] = Cleared(map.bindingList[i]);
                }
            }
        }

        // {"bindings":[{"action":"Map/Action","id":"...","path":"...","interactions":"...","processors":"..."}]}
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new JArray();
            foreach (var map in MapsOf(actions))
            {
                foreach (var binding in map.bindingList)
                {
                    AddOverride(list, map, binding);
                }
            }
            return new JObject { ["bindings"] = list }.ToString(Formatting.None);
        }

        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            if (removeExisting)
            {
                actions.RemoveAllBindingOverrides();
            }
            LoadOverrides(MapsOf(actions), json);
        }

        /// <summary>
        /// The package's version also sets up the operation before returning it, for example with a
        /// short wait for a better match, pointer position and delta controls excluded and matching
        /// events suppressed. This stub sets none of that, so by default the operation completes on
        /// the first control that qualifies and lets its events through.
        /// </summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            var operation = new RebindingOperation().WithAction(action);
            string expected = action.expectedControlType;
            if (bindingIndex >= 0)
            {
                operation.WithTargetBinding(bindingIndex);
                // A composite part always expects a Button in this stub. The package instead asks
                // the composite type for the control layout that this part expects, which is not a
                // button for every part.
                if (action.bindings[bindingIndex].isPartOfComposite)
                {
                    expected = "Button";
                }
            }
            if (string.IsNullOrEmpty(expected) && action.type == InputActionType.Button)
            {
                expected = "Button";
            }
            if (!string.IsNullOrEmpty(expected))
            {
                operation.WithExpectedControlType(expected);
            }
            return operation;
        }

        private static InputBinding Cleared(InputBinding b)
        {
            b.overridePath = null;
            b.overrideInteractions = null;
            b.overrideProcessors = null;
            return b;
        }

        private static void Edit(InputAction action, int bindingIndex, Func<InputBinding, InputBinding> change)
        {
            int mapIndex = action.bindingIndices[bindingIndex];
            action.map.bindingList[mapIndex] = change(action.map.bindingList[mapIndex]);
        }

        private static IEnumerable<InputActionMap> MapsOf(IInputActionCollection2 actions)
        {
            if (actions is InputActionMap map)
            {
                return new[] { map };
            }
            return actions is InputActionAsset asset ? asset.mapList.ToArray() : Array.Empty<InputActionMap>();
        }

        private static void AddOverride(JArray list, InputActionMap map, InputBinding binding)
        {
            if (!binding.hasOverrides)
            {
                return;
            }
            list.Add(new JObject
            {
                ["action"] = map.name + "/" + binding.action,
                ["id"] = binding.id.ToString(),
                ["path"] = binding.overridePath,
                ["interactions"] = binding.overrideInteractions,
                ["processors"] = binding.overrideProcessors
            });
        }

        private static void LoadOverrides(IEnumerable<InputActionMap> maps, string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            var entries = JObject.Parse(json)["bindings"] as JArray ?? new JArray();
            foreach (JObject entry in entries)
            {
                Guid.TryParse((string)entry["id"] ?? "", out var id);
                foreach (var map in maps)
                {
                    int index = map.bindingList.FindIndex(b => b.id == id);
                    if (index < 0)
                    {
                        continue;
                    }
                    var b = map.bindingList[index];
                    b.overridePath = (string)entry["path"];
                    b.overrideInteractions = (string)entry["interactions"];
                    b.overrideProcessors = (string)entry["processors"];
                    map.bindingList[index] = b;
                }
            }
        }

        public sealed class RebindingOperation : IDisposable
        {
            internal static readonly List<RebindingOperation> active = new List<RebindingOperation>();

            private readonly List<InputControl> candidateList = new List<InputControl>();
            private readonly List<string> excludedPaths = new List<string>();
            private readonly List<string> includedPaths = new List<string>();
            private readonly List<string> cancelPaths = new List<string>();
            /// <summary>
            /// The package sets these through WithCancelingThrough(InputControl), WithBindingGroup,
            /// OnMatchWaitForAnother, WithTimeout, OnPotentialMatch, OnApplyBinding and
            /// OnGeneratePath. This stub has no way to set cancelControls, bindingGroup,
            /// waitForAnother, timeout or the last three callbacks, so they keep their defaults: no
            /// wait, no timeout, no group, and paths built as "&lt;baseLayout&gt;/localPath".
            /// </summary>
            private readonly List<InputControl> cancelControls = new List<InputControl>();
            private int targetBinding = -1;
            private string bindingGroup;
            private float waitForAnother;
            private float timeout;
            private double startTime;
            private double matchTime = -1;
            private Action<RebindingOperation> onPotentialMatch;
            private Action<RebindingOperation> onComplete;
            private Action<RebindingOperation> onCancel;
            private Action<RebindingOperation, string> onApplyBinding;
            private Func<InputControl, string> onGeneratePath;

            public InputAction action { get; private set; }
            public InputControl selectedControl { get; private set; }
            public string expectedControlType { get; private set; }
            public float magnitudeThreshold { get; private set; } = 0.2f;
            public bool suppressMatchingEvents { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }

            public RebindingOperation WithAction(InputAction action)
            {
                this.action = action;
                return this;
            }

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                targetBinding = bindingIndex;
                return this;
            }

            public RebindingOperation WithExpectedControlType(string layoutName)
            {
                expectedControlType = layoutName;
                return this;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                excludedPaths.Add(path);
                return this;
            }

            public RebindingOperation WithControlsHavingToMatchPath(string path)
            {
                includedPaths.Add(path);
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                cancelPaths.Add(binding);
                return this;
            }

            public RebindingOperation WithMatchingEventsBeingSuppressed(bool value = true)
            {
                suppressMatchingEvents = value;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                onComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                onCancel = callback;
                return this;
            }

            // Starting an operation that already runs does nothing.
            public RebindingOperation Start()
            {
                // This stub does not check the action. The package's Start throws
                // InvalidOperationException when the action being rebound is enabled.
                if (started && !completed && !canceled)
                {
                    return this;
                }
                started = true;
                completed = canceled = false;
                selectedControl = null;
                candidateList.Clear();
                matchTime = -1;
                startTime = Time.unscaledTime;
                active.Add(this);
                return this;
            }

            public void Cancel()
            {
                if (!started || completed || canceled)
                {
                    return;
                }
                canceled = true;
                active.Remove(this);
                onCancel?.Invoke(this);
            }

            public void Complete()
            {
                if (!started || completed || canceled)
                {
                    return;
                }
                if (candidateList.Count == 0)
                {
                    Cancel();
                    return;
                }
                selectedControl = candidateList[0];
                string path = onGeneratePath?.Invoke(selectedControl)
                    ?? "<" + selectedControl.device.baseLayout + ">/" + selectedControl.localPath;
                if (onApplyBinding != null)
                {
                    onApplyBinding(this, path);
                }
                else if (action != null)
                {
                    int index = targetBinding;
                    if (index < 0 && bindingGroup != null)
                    {
                        index = action.GetBindingIndex(bindingGroup);
                    }
                    if (index < 0 && action.bindings.Count > 0)
                    {
                        index = 0;
                    }
                    if (index >= 0)
                    {
                        action.ApplyBindingOverride(index, path);
                    }
                }
                completed = true;
                active.Remove(this);
                onComplete?.Invoke(this);
            }

            public void Dispose()
            {
                active.Remove(this);
                started = false;
            }

            // A control just moved past the threshold: cancel, or take it as a candidate. True if the event is consumed.
            internal bool Offer(InputControl control)
            {
                if (!started || completed || canceled || control.noisy || control.synthetic || control is InputDevice
                    || !control.IsActuated(magnitudeThreshold))
                {
                    return false;
                }
                if (cancelControls.Contains(control) || cancelPaths.Exists(p => InputControlPath.Covers(p, control)))
                {
                    Cancel();
                    return suppressMatchingEvents;
                }
                if (excludedPaths.Exists(p => InputControlPath.Covers(p, control))
                    || (includedPaths.Count > 0 && !includedPaths.Exists(p => InputControlPath.Covers(p, control)))
                    || (!string.IsNullOrEmpty(expectedControlType) && !control.IsOfLayout(expectedControlType)))
                {
                    return false;
                }
                if (!candidateList.Contains(control))
                {
                    candidateList.Add(control);
                }
                selectedControl = candidateList[0];
                onPotentialMatch?.Invoke(this);
                if (!completed && !canceled)
                {
                    if (waitForAnother <= 0f)
                    {
                        Complete();
                    }
                    else if (matchTime < 0)
                    {
                        matchTime = Time.unscaledTime;
                    }
                }
                return suppressMatchingEvents;
            }

            internal void Tick(double now)
            {
                if (matchTime >= 0 && now - matchTime >= waitForAnother)
                {
                    Complete();
                }
                else if (timeout > 0f && now - startTime >= timeout)
                {
                    if (candidateList.Count > 0)
                    {
                        Complete();
                    }
                    else
                    {
                        Cancel();
                    }
                }
            }
        }
    }
}
