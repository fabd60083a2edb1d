// Stand-in for the Input System's InputActionMap: a named set of actions and the bindings they share, enabled and
// disabled together, with the setup calls that add maps, actions and bindings in code.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }
        bool Contains(InputAction action);
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal InputActionAsset owner;
        internal readonly List<InputAction> actionList = new List<InputAction>();
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        internal Action<InputAction.CallbackContext> triggeredHandler;

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public InputActionAsset asset => owner;
        public ReadOnlyArray<InputAction> actions => actionList.ToArray();
        public ReadOnlyArray<InputBinding> bindings => bindingList.ToArray();
        IEnumerable<InputBinding> IInputActionCollection2.bindings => bindingList.ToArray();
        public ReadOnlyArray<InputControlScheme> controlSchemes => (object)owner != null ? owner.controlSchemes : default;
        public bool enabled => actionList.Exists(a => a.enabled);
        public InputBinding? bindingMask { get; set; }

        public event Action<InputAction.CallbackContext> actionTriggered
        {
            add => triggeredHandler += value;
            remove => triggeredHandler -= value;
        }

        public InputActionMap(string name = null)
        {
            this.name = name;
            id = Guid.NewGuid();
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            var action = Lookup(actionNameOrId);
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException("No action '" + actionNameOrId + "' in map '" + name + "'");
            }
            return action;
        }

        public bool Contains(InputAction action) => actionList.Contains(action);

        public void Enable()
        {
            foreach (var action in actionList.ToArray())
            {
                action.Enable();
            }
            InputSystem.RaiseActionChange(this, InputActionChange.ActionMapEnabled);
        }

        public void Disable()
        {
            foreach (var action in actionList.ToArray())
            {
                action.Disable();
            }
            InputSystem.RaiseActionChange(this, InputActionChange.ActionMapDisabled);
        }

        public IEnumerator<InputAction> GetEnumerator() => actionList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => (object)owner != null ? owner.name + ":" + name : name;

        // Name, "map/name" or id; names ignore case.
        internal InputAction Lookup(string nameOrId)
        {
            if (string.IsNullOrEmpty(nameOrId))
            {
                return null;
            }
            int slash = nameOrId.IndexOf('/');
            if (slash >= 0 && string.Equals(nameOrId.Substring(0, slash), name, StringComparison.OrdinalIgnoreCase))
            {
                nameOrId = nameOrId.Substring(slash + 1);
            }
            bool isId = Guid.TryParse(nameOrId.Trim('{', '}'), out var guid);
            return actionList.Find(a => (isId && a.id == guid) || string.Equals(a.name, nameOrId, StringComparison.OrdinalIgnoreCase));
        }

        // Gives each action the indices of its bindings; parts of a composite belong to the composite's action.
        internal void RebuildIndices()
        {
            foreach (var action in actionList)
            {
                action.bindingIndices.Clear();
            }
            string compositeAction = null;
            for (int i = 0; i < bindingList.Count; i++)
            {
                var binding = bindingList[i];
                string actionName = binding.action;
                if (binding.isPartOfComposite && string.IsNullOrEmpty(actionName))
                {
                    actionName = compositeAction;
                }
                if (binding.isComposite)
                {
                    compositeAction = actionName;
                }
                var action = actionList.Count == 1 && actionList[0].standalone ? actionList[0] : Lookup(actionName);
                action?.bindingIndices.Add(i);
            }
        }
    }

    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name) { owner = asset };
            asset.mapList.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null,
            string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            var action = new InputAction(map, name, type)
            {
                interactions = interactions,
                processors = processors,
                expectedControlType = expectedControlType
            };
            map.actionList.Add(action);
            if (binding != null)
            {
                action.AddBinding(binding, groups: groups);
            }
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            return Append(action, new InputBinding(path, action.name, groups, processors, interactions));
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            var binding = new InputBinding(composite, action.name, null, processors, interactions, composite) { isComposite = true };
            return new CompositeSyntax { action = action, bindingIndex = Append(action, binding).bindingIndex };
        }

        private static BindingSyntax Append(InputAction action, InputBinding binding)
        {
            var map = action.map;
            binding.id = Guid.NewGuid();
            map.bindingList.Add(binding);
            map.RebuildIndices();
            return new BindingSyntax { action = action, bindingIndex = action.bindingIndices.Count - 1 };
        }

        public struct BindingSyntax
        {
            internal InputAction action;
            internal int bindingIndex;
        }

        public struct CompositeSyntax
        {
            internal InputAction action;
            internal int bindingIndex;

            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                var part = new InputBinding(binding, action.name, groups, processors, null, name) { isPartOfComposite = true };
                Append(action, part);
                return this;
            }
        }
    }
}
