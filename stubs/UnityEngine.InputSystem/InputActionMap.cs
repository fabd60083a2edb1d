// Stand-in for the Input System's InputActionMap: a named set of actions and the bindings they share, enabled and
// disabled together.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Declares no members in this stub; the package's interface also requires members such as
    /// bindingMask, devices, controlSchemes, Contains, Enable and Disable.
    /// </summary>
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
    }

    /// <summary>
    /// Empty here as well, whereas the package's version adds bindings, FindAction and FindBinding.
    /// </summary>
    public interface IInputActionCollection2 : IInputActionCollection
    {
    }

    public sealed class InputActionMap : IInputActionCollection2
    {
        internal InputActionAsset owner;
        internal readonly List<InputAction> actionList = new List<InputAction>();
        internal readonly List<InputBinding> bindingList = new List<InputBinding>();
        internal Action<InputAction.CallbackContext> triggeredHandler;

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public ReadOnlyArray<InputAction> actions => actionList.ToArray();
        public InputBinding? bindingMask { get; set; }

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
}
