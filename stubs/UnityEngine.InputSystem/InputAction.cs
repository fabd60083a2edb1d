// Stand-in for the Input System's InputAction: reads its bound controls each frame (composites, processors, binding
// masks), picks the most actuated one, and moves through started/performed/canceled as Unity's button, value and
// pass-through actions and the press/hold/tap interactions do.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Interactions;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled
    }

    public sealed class InputAction
    {
        internal InputActionMap map;
        internal bool standalone;
        internal readonly List<int> bindingIndices = new List<int>();
        private string interactionSpec;
        private IInputInteraction interactionObject;
        private IInputInteraction currentInteraction;
        private Vector2 value;
        private bool isVector;
        private float magnitude;
        private Vector2 lastValue;
        private bool waitForRelease;
        private double startTime;

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public Guid id { get; internal set; }
        public string expectedControlType { get; set; }
        public string processors { get; internal set; }
        public string interactions { get; internal set; }
        public bool wantsInitialStateCheck { get; set; }
        public InputActionMap actionMap => standalone ? null : map;
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; }
        public InputControl activeControl { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        internal InputAction(InputActionMap map, string name, InputActionType type)
        {
            this.map = map;
            this.name = name;
            this.type = type;
            id = Guid.NewGuid();
        }

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                var list = new InputBinding[bindingIndices.Count];
                for (int k = 0; k < list.Length; k++)
                {
                    list[k] = map.bindingList[bindingIndices[k]];
                }
                return list;
            }
        }

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            phase = InputActionPhase.Waiting;
            InputSystem.enabledActions.Add(this);
            // Value actions (and those asking for it) pick up controls already held; buttons wait for a fresh press.
            Compute(out var current, out _, out var size, out _, out _);
            float pressPoint = InputSystem.settings.defaultButtonPressPoint;
            bool checkInitial = type == InputActionType.Value || wantsInitialStateCheck;
            waitForRelease = !checkInitial && size >= pressPoint;
            lastValue = checkInitial ? Vector2.zero : current;
            value = Vector2.zero;
            magnitude = 0f;
            InputSystem.RaiseActionChange(this, InputActionChange.ActionEnabled);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            value = Vector2.zero;
            magnitude = 0f;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed)
            {
                Fire(InputActionPhase.Canceled, Time.unscaledTime);
            }
            enabled = false;
            phase = InputActionPhase.Disabled;
            activeControl = null;
            InputSystem.enabledActions.Remove(this);
            InputSystem.RaiseActionChange(this, InputActionChange.ActionDisabled);
        }

        // A new world drops the old world's enabled actions without callbacks.
        internal void DropState()
        {
            enabled = false;
            phase = InputActionPhase.Disabled;
            activeControl = null;
            value = Vector2.zero;
            magnitude = 0f;
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return Convert<TValue>(value, isVector, magnitude);
        }

        public bool IsInProgress() => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public override string ToString()
        {
            return standalone || map.name == null ? name : map.name + "/" + name;
        }

        internal static TValue Convert<TValue>(Vector2 value, bool isVector, float magnitude) where TValue : struct
        {
            var type = typeof(TValue);
            object result;
            if (type == typeof(float))
            {
                result = value.x;
            }
            else if (type == typeof(Vector2))
            {
                result = value;
            }
            else if (type == typeof(bool))
            {
                result = magnitude >= InputSystem.settings.defaultButtonPressPoint;
            }
            else if (type == typeof(int))
            {
                result = (int)value.x;
            }
            else if (type == typeof(double))
            {
                result = (double)value.x;
            }
            else if (type == typeof(Vector3))
            {
                result = new Vector3(value.x, value.y, 0f);
            }
            else
            {
                result = default(TValue);
            }
            return (TValue)result;
        }

        private bool MaskAllows(InputBinding binding)
        {
            InputBinding? mask = map.bindingMask ?? ((object)map.owner != null ? map.owner.bindingMask : null);
            return mask == null || mask.Value.groups == null || InputBinding.SharesGroup(mask.Value.groups, binding.groups);
        }

        // The bound value with the largest magnitude after processors, the control behind it and its binding's interactions.
        internal void Compute(out Vector2 best, out bool bestVector, out float bestSize, out InputControl bestControl, out string bestInteractions)
        {
            best = Vector2.zero;
            bestVector = false;
            bestSize = 0f;
            bestControl = null;
            bestInteractions = null;
            var list = map.bindingList;
            foreach (int i in bindingIndices)
            {
                var binding = list[i];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                if (binding.isComposite)
                {
                    var composite = ComputeComposite(i, out var vector, out var control);
                    composite = InputProcessors.Apply(processors, InputProcessors.Apply(binding.effectiveProcessors, composite, vector), vector);
                    float size = vector ? composite.magnitude : Mathf.Abs(composite.x);
                    bestVector |= vector;
                    if (size > bestSize)
                    {
                        Take(composite, vector, size, control, binding, ref best, ref bestVector, ref bestSize, ref bestControl, ref bestInteractions);
                    }
                    continue;
                }
                if (!MaskAllows(binding))
                {
                    continue;
                }
                foreach (var control in InputControlPath.Resolve(binding.effectivePath))
                {
                    if (!Read(control, out var raw, out var vector))
                    {
                        continue;
                    }
                    raw = InputProcessors.Apply(processors, InputProcessors.Apply(binding.effectiveProcessors, raw, vector), vector);
                    float size = vector ? raw.magnitude : Mathf.Abs(raw.x);
                    bestVector |= vector;
                    if (size > bestSize)
                    {
                        Take(raw, vector, size, control, binding, ref best, ref bestVector, ref bestSize, ref bestControl, ref bestInteractions);
                    }
                }
            }
        }

        private static void Take(Vector2 v, bool vector, float size, InputControl control, InputBinding binding,
            ref Vector2 best, ref bool bestVector, ref float bestSize, ref InputControl bestControl, ref string bestInteractions)
        {
            best = v;
            bestVector = vector;
            bestSize = size;
            bestControl = control;
            bestInteractions = binding.effectiveInteractions;
        }

        private static bool Read(InputControl control, out Vector2 v, out bool vector)
        {
            if (control is Vector2Control stick)
            {
                v = stick.ReadValue();
                vector = true;
                return true;
            }
            vector = false;
            v = control is AxisControl axis ? new Vector2(axis.ReadValue(), 0f) : Vector2.zero;
            return control is AxisControl;
        }

        private Vector2 ComputeComposite(int compositeIndex, out bool vector, out InputControl strongest)
        {
            var list = map.bindingList;
            var parts = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
            float strongestSize = 0f;
            strongest = null;
            for (int j = compositeIndex + 1; j < list.Count && list[j].isPartOfComposite; j++)
            {
                var part = list[j];
                if (!MaskAllows(part))
                {
                    continue;
                }
                foreach (var control in InputControlPath.Resolve(part.effectivePath))
                {
                    if (!Read(control, out var raw, out var partVector))
                    {
                        continue;
                    }
                    raw = InputProcessors.Apply(part.effectiveProcessors, raw, partVector);
                    float size = partVector ? raw.magnitude : raw.x;
                    string partName = part.name ?? "";
                    if (!parts.TryGetValue(partName, out var previous) || size > previous)
                    {
                        parts[partName] = size;
                    }
                    if (size > strongestSize)
                    {
                        strongestSize = size;
                        strongest = control;
                    }
                }
            }
            float Part(string key) => parts.TryGetValue(key, out var v) ? v : 0f;
            float pressPoint = InputSystem.settings.defaultButtonPressPoint;
            var spec = InputProcessors.ParseOne(list[compositeIndex].effectivePath ?? "");
            vector = false;
            switch (spec.name.ToLowerInvariant())
            {
                case "1daxis":
                case "axis":
                    float axis = Part("positive") * spec.Get("maxValue", 1f) + Part("negative") * spec.Get("minValue", -1f);
                    return new Vector2(axis, 0f);
                case "2dvector":
                case "dpad":
                    vector = true;
                    int mode = (int)spec.Get("mode", 0f);
                    float Side(string key) => mode == 2 ? Part(key) : (Part(key) >= pressPoint ? 1f : 0f);
                    var v2 = new Vector2(Side("right") - Side("left"), Side("up") - Side("down"));
                    return mode == 0 && v2.magnitude > 0f ? v2.normalized : v2;
                case "onemodifier":
                case "buttonwithonemodifier":
                    return new Vector2(Part("modifier") >= pressPoint ? Mathf.Max(Part("binding"), Part("button")) : 0f, 0f);
                case "twomodifiers":
                case "buttonwithtwomodifiers":
                    bool both = Part("modifier1") >= pressPoint && Part("modifier2") >= pressPoint;
                    return new Vector2(both ? Mathf.Max(Part("binding"), Part("button")) : 0f, 0f);
                default:
                    return Vector2.zero;
            }
        }

        internal void Evaluate(double now)
        {
            if (!enabled)
            {
                return;
            }
            Compute(out var v, out var vector, out var size, out var control, out var bindingInteractions);
            value = v;
            isVector = vector;
            magnitude = size;
            if (size > 0f)
            {
                activeControl = control;
            }
            string spec = string.IsNullOrEmpty(bindingInteractions) ? interactions : bindingInteractions;
            if (spec != interactionSpec)
            {
                interactionSpec = spec;
                interactionObject = InputProcessors.CreateInteraction(spec);
            }
            currentInteraction = interactionObject;
            if (interactionObject != null || type == InputActionType.Button)
            {
                RunButton(size, now);
            }
            else if (type == InputActionType.Value)
            {
                if (size > 0f)
                {
                    if (phase == InputActionPhase.Waiting)
                    {
                        startTime = now;
                        Fire(InputActionPhase.Started, now);
                        Fire(InputActionPhase.Performed, now);
                    }
                    else if (v != lastValue)
                    {
                        Fire(InputActionPhase.Performed, now);
                    }
                }
                else if (IsInProgress())
                {
                    Cancel(now);
                }
            }
            else if (v != lastValue)
            {
                startTime = now;
                Fire(InputActionPhase.Performed, now);
                if (size == 0f && enabled)
                {
                    phase = InputActionPhase.Waiting;
                }
            }
            lastValue = v;
        }

        private void RunButton(float size, double now)
        {
            var settings = InputSystem.settings;
            float pressPoint = settings.defaultButtonPressPoint;
            if (interactionObject is HoldInteraction hold && hold.pressPoint > 0f)
            {
                pressPoint = hold.pressPoint;
            }
            else if (interactionObject is TapInteraction tapPoint && tapPoint.pressPoint > 0f)
            {
                pressPoint = tapPoint.pressPoint;
            }
            else if (interactionObject is PressInteraction pressPointed && pressPointed.pressPoint > 0f)
            {
                pressPoint = pressPointed.pressPoint;
            }
            bool down = size >= pressPoint;
            bool up = size < pressPoint * settings.buttonReleaseThreshold;
            if (waitForRelease)
            {
                waitForRelease = !up;
                return;
            }
            var behavior = interactionObject is PressInteraction press ? press.behavior : PressBehavior.PressOnly;
            if (interactionObject is HoldInteraction holding)
            {
                float duration = holding.duration > 0f ? holding.duration : settings.defaultHoldTime;
                if (phase == InputActionPhase.Waiting && down)
                {
                    startTime = now;
                    Fire(InputActionPhase.Started, now);
                }
                if (phase == InputActionPhase.Started)
                {
                    if (up)
                    {
                        Cancel(now);
                    }
                    else if (now - startTime >= duration)
                    {
                        Fire(InputActionPhase.Performed, now);
                    }
                }
                else if (phase == InputActionPhase.Performed && up)
                {
                    Cancel(now);
                }
            }
            else if (interactionObject is TapInteraction tap)
            {
                float duration = tap.duration > 0f ? tap.duration : settings.defaultTapTime;
                if (phase == InputActionPhase.Waiting && down)
                {
                    startTime = now;
                    Fire(InputActionPhase.Started, now);
                }
                else if (phase == InputActionPhase.Started && up)
                {
                    if (now - startTime <= duration)
                    {
                        Fire(InputActionPhase.Performed, now);
                        ToWaiting();
                    }
                    else
                    {
                        Cancel(now);
                    }
                }
                else if (phase == InputActionPhase.Started && now - startTime > duration)
                {
                    Cancel(now);
                    waitForRelease = true;
                }
            }
            else if (behavior == PressBehavior.ReleaseOnly)
            {
                if (phase == InputActionPhase.Waiting && down)
                {
                    startTime = now;
                    Fire(InputActionPhase.Started, now);
                }
                else if (phase == InputActionPhase.Started && up)
                {
                    Fire(InputActionPhase.Performed, now);
                    ToWaiting();
                }
            }
            else if (phase == InputActionPhase.Waiting && down)
            {
                startTime = now;
                Fire(InputActionPhase.Started, now);
                Fire(InputActionPhase.Performed, now);
            }
            else if (IsInProgress() && up)
            {
                if (behavior == PressBehavior.PressAndRelease)
                {
                    Fire(InputActionPhase.Performed, now);
                    ToWaiting();
                }
                else
                {
                    Cancel(now);
                }
            }
        }

        private void ToWaiting()
        {
            if (enabled)
            {
                phase = InputActionPhase.Waiting;
            }
        }

        private void Cancel(double now)
        {
            Fire(InputActionPhase.Canceled, now);
            ToWaiting();
        }

        private void Fire(InputActionPhase newPhase, double now)
        {
            if (!enabled)
            {
                return;
            }
            phase = newPhase;
            var context = new CallbackContext
            {
                action = this,
                phase = newPhase,
                control = activeControl,
                interaction = currentInteraction,
                time = now,
                startTime = startTime,
                value = newPhase == InputActionPhase.Canceled ? Vector2.zero : value,
                isVector = isVector,
                magnitude = newPhase == InputActionPhase.Canceled ? 0f : magnitude
            };
            var handler = newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled;
            Invoke(handler, context);
            Invoke(map.triggeredHandler, context);
            var change = newPhase == InputActionPhase.Started ? InputActionChange.ActionStarted
                : newPhase == InputActionPhase.Performed ? InputActionChange.ActionPerformed : InputActionChange.ActionCanceled;
            InputSystem.RaiseActionChange(this, change);
        }

        // Each listener runs on its own: one that throws is logged and the rest still run, as in Unity.
        private static void Invoke(Action<CallbackContext> handler, CallbackContext context)
        {
            if (handler == null)
            {
                return;
            }
            foreach (Action<CallbackContext> listener in handler.GetInvocationList())
            {
                try
                {
                    listener(context);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }

        public struct CallbackContext
        {
            internal Vector2 value;
            internal bool isVector;
            internal float magnitude;

            public InputAction action { get; internal set; }
            public InputControl control { get; internal set; }
            public InputActionPhase phase { get; internal set; }
            public IInputInteraction interaction { get; internal set; }
            public double time { get; internal set; }
            public double startTime { get; internal set; }
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return Convert<TValue>(value, isVector, magnitude);
            }

            public override string ToString()
            {
                return "{ action=" + action + " phase=" + phase + " control=" + control + " }";
            }
        }
    }
}
