using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input. The actions come from the input-actions file GameInputActions.json next to the
/// game's assemblies (unless an asset is set in the inspector): the "Player" map holds the KB_ and
/// MS_ actions of the keyboard and mouse and the GP_ actions of the gamepad, each with two binding
/// slots in its control scheme's group; the "UI" map holds Navigate, Submit, Cancel and Tab.
/// The Player map is on from Initialize (off while a UI owner takes input) and its actions raise the
/// player events; the UI map is on while a UI owner or a timeline player takes input. The last device
/// that drove an action is the current device. Binding overrides are saved with Easy Save in the file
/// InputBindingData, beside the game's settings.
/// </summary>
[Serializable]
public class InputManager
{
    private const string InputActionsFileName = "GameInputActions.json";
    private const string BindingsSavePath = "InputBindingData";
    private const string BindingsSaveKey = "BindingOverrides";
    private const string PlayerMapName = "Player";
    private const string UIMapName = "UI";
    private const string KeyboardMouseGroup = "Keyboard&Mouse";
    private const string GamepadGroup = "Gamepad";

    [SerializeField] private InputActionAsset inputActionAsset;

    private readonly List<(InputAction action, InputActionPhase phase, Action<InputAction.CallbackContext> handler)> registrations =
        new List<(InputAction, InputActionPhase, Action<InputAction.CallbackContext>)>();

    private IInputControllable uiControllable;
    private BaseTimelinePlayer dialoguePlayer;
    private Vector2 lastNavigateStep;
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;

    public InputActionAsset InputActionAsset => inputActionAsset;

    public InputDeviceType CurrentUsedDeviceType { get; private set; } = InputDeviceType.MouseKeyboard;

    public event Action<InputDeviceType> OnDeviceChanged;
    public event Action OnPausePerformed;

    public event Action<float> OnMovementHorizontal;
    public event Action<float> OnMoveMentVertical;
    public event Action OnJumpPerformed;
    public event Action OnJumpCanceled;
    public event Action OnAttackPerformed;
    public event Action OnStrongAttackPerformed;
    public event Action OnThrowPerformed;
    public event Action OnDashPerformed;
    public event Action OnInteractivePerformed;
    public event Action OnShurikenMovePerformed;
    public event Action OnMultipleThrowPerformed;
    public event Action OnShurikenCancelPerformed;
    public event Action<Vector2> OnGamePadLeftStick;
    public event Action<Vector2> OnGamePadRightStick;
    public event Action OnGamePadThrowNShurikenMoveStarted;
    public event Action OnGamePadThrowNShurikenMoveCanceled;
    public event Action OnGamePadShurikenCanceled;

    private InputActionMap PlayerMap => inputActionAsset.FindActionMap(PlayerMapName);
    private InputActionMap UIMap => inputActionAsset.FindActionMap(UIMapName);

    public void Initialize(GameManager gameManager)
    {
        if (inputActionAsset == null)
        {
            inputActionAsset = LoadInputActionAsset();
            if (inputActionAsset == null)
            {
                return;
            }
        }

        // A second enable of GameManager starts from a clean set of subscriptions.
        UnregisterAll();
        ReloadAllBindings();
        RegisterPlayerActions();
        RegisterUIActions();

        PlayerMap?.Enable();
        RefreshUIMap();
    }

    /// <summary>
    /// Drops every action subscription, stops a running rebind and turns the actions off.
    /// </summary>
    public void UnregisterAll()
    {
        foreach (var registration in registrations)
        {
            switch (registration.phase)
            {
                case InputActionPhase.Started:
                    registration.action.started -= registration.handler;
                    break;
                case InputActionPhase.Performed:
                    registration.action.performed -= registration.handler;
                    break;
                case InputActionPhase.Canceled:
                    registration.action.canceled -= registration.handler;
                    break;
            }
        }
        registrations.Clear();

        rebindingOperation?.Cancel();
        rebindingOperation = null;

        if (inputActionAsset != null)
        {
            inputActionAsset.Disable();
        }
    }

    private static InputActionAsset LoadInputActionAsset()
    {
        string path = Path.Combine(AppContext.BaseDirectory, InputActionsFileName);
        if (!File.Exists(path))
        {
            Debug.LogError($"[InputManager] Input actions file not found: {path}");
            return null;
        }

        return InputActionAsset.FromJson(File.ReadAllText(path));
    }

    #region Player events

    private void RegisterPlayerActions()
    {
        RegisterValue("KB_Horizontal", value => OnMovementHorizontal?.Invoke(value));
        RegisterValue("GP_Horizontal", value => OnMovementHorizontal?.Invoke(value));
        RegisterValue("KB_Vertical", value => OnMoveMentVertical?.Invoke(value));
        RegisterValue("GP_Vertical", value => OnMoveMentVertical?.Invoke(value));
        RegisterVector("GP_LeftStick", value => OnGamePadLeftStick?.Invoke(value));
        RegisterVector("GP_RightStick", value => OnGamePadRightStick?.Invoke(value));

        foreach (var jump in new[] { "KB_Jump", "GP_Jump" })
        {
            Register(jump, InputActionPhase.Performed, _ => OnJumpPerformed?.Invoke());
            Register(jump, InputActionPhase.Canceled, _ => OnJumpCanceled?.Invoke());
        }

        RegisterPerformed(() => OnAttackPerformed?.Invoke(), "MS_Attack", "GP_Attack");
        RegisterPerformed(() => OnStrongAttackPerformed?.Invoke(), "KB_StrongAttack", "GP_StrongAttack");
        RegisterPerformed(() => OnThrowPerformed?.Invoke(), "MS_Throw");
        RegisterPerformed(() => OnDashPerformed?.Invoke(), "KB_Dash", "GP_Dash");
        RegisterPerformed(() => OnInteractivePerformed?.Invoke(), "KB_Interactive", "GP_Interactive");
        RegisterPerformed(() => OnShurikenMovePerformed?.Invoke(), "KB_ShurikenMove");
        RegisterPerformed(() => OnMultipleThrowPerformed?.Invoke(), "KB_MultipleThrow", "GP_MultipleThrow");
        RegisterPerformed(() => OnShurikenCancelPerformed?.Invoke(), "KB_ShurikenCancel");
        RegisterPerformed(() => OnGamePadShurikenCanceled?.Invoke(), "GP_ShurikenCancel");
        RegisterPerformed(() => OnPausePerformed?.Invoke(), "KB_Pause", "GP_Pause");

        Register("GP_ThrowNShurikenMove", InputActionPhase.Started, _ => OnGamePadThrowNShurikenMoveStarted?.Invoke());
        Register("GP_ThrowNShurikenMove", InputActionPhase.Canceled, _ => OnGamePadThrowNShurikenMoveCanceled?.Invoke());

        // Moving the mouse only marks the keyboard and mouse as the device in use.
        Register("MS_Point", InputActionPhase.Performed, _ => { });
    }

    private void RegisterValue(string actionName, Action<float> handler)
    {
        Register(actionName, InputActionPhase.Performed, context => handler(context.ReadValue<float>()));
        Register(actionName, InputActionPhase.Canceled, _ => handler(0f));
    }

    private void RegisterVector(string actionName, Action<Vector2> handler)
    {
        Register(actionName, InputActionPhase.Performed, context => handler(context.ReadValue<Vector2>()));
        Register(actionName, InputActionPhase.Canceled, _ => handler(Vector2.zero));
    }

    private void RegisterPerformed(Action handler, params string[] actionNames)
    {
        foreach (var actionName in actionNames)
        {
            Register(actionName, InputActionPhase.Performed, _ => handler());
        }
    }

    /// <summary>
    /// Subscribes a handler to one phase of an action. Started and performed first note the device
    /// that drove them, so the handler already sees it as the current device.
    /// </summary>
    private void Register(string actionName, InputActionPhase phase, Action<InputAction.CallbackContext> handler)
    {
        var action = inputActionAsset.FindAction(actionName);
        if (action == null)
        {
            Debug.LogWarning($"[InputManager] Action '{actionName}' is missing from the input actions.");
            return;
        }

        Action<InputAction.CallbackContext> callback = context =>
        {
            if (phase != InputActionPhase.Canceled)
            {
                TrackDevice(context.control);
            }
            handler(context);
        };

        switch (phase)
        {
            case InputActionPhase.Started:
                action.started += callback;
                break;
            case InputActionPhase.Performed:
                action.performed += callback;
                break;
            case InputActionPhase.Canceled:
                action.canceled += callback;
                break;
        }
        registrations.Add((action, phase, callback));
    }

    private void TrackDevice(InputControl control)
    {
        if (control == null)
        {
            return;
        }

        InputDeviceType deviceType;
        if (control.device is Gamepad)
        {
            deviceType = InputDeviceType.Gamepad;
        }
        else if (control.device is Keyboard || control.device is Mouse)
        {
            deviceType = InputDeviceType.MouseKeyboard;
        }
        else
        {
            return;
        }

        if (deviceType == CurrentUsedDeviceType)
        {
            return;
        }

        CurrentUsedDeviceType = deviceType;
        OnDeviceChanged?.Invoke(deviceType);
    }

    /// <summary>
    /// The horizontal input held right now: the keyboard axis, or else the gamepad's.
    /// </summary>
    public float GetCurrentHorizontalInputState()
    {
        foreach (var actionName in new[] { "KB_Horizontal", "GP_Horizontal" })
        {
            var action = inputActionAsset?.FindAction(actionName);
            if (action == null || !action.enabled)
            {
                continue;
            }

            float value = action.ReadValue<float>();
            if (value != 0f)
            {
                return value;
            }
        }

        return 0f;
    }

    #endregion

    #region UI and dialogue

    private void RegisterUIActions()
    {
        Register("Navigate", InputActionPhase.Performed, context => OnNavigate(context.ReadValue<Vector2>()));
        Register("Navigate", InputActionPhase.Canceled, _ => lastNavigateStep = Vector2.zero);
        Register("Submit", InputActionPhase.Performed, _ => OnSubmit());
        Register("Cancel", InputActionPhase.Started, _ => OnDialogueCancel(true));
        Register("Cancel", InputActionPhase.Performed, _ => uiControllable?.OnCancel());
        Register("Cancel", InputActionPhase.Canceled, _ => OnDialogueCancel(false));
        Register("Tab", InputActionPhase.Performed, _ => uiControllable?.OnTab());
    }

    /// <summary>
    /// Navigation goes to the UI owner one step per push: a held direction steps once, and a new
    /// step comes when the direction changes or is let go and pushed again.
    /// </summary>
    private void OnNavigate(Vector2 value)
    {
        var step = Vector2.zero;
        if (Mathf.Abs(value.x) >= Mathf.Abs(value.y))
        {
            if (Mathf.Abs(value.x) >= 0.5f) step.x = Mathf.Sign(value.x);
        }
        else if (Mathf.Abs(value.y) >= 0.5f)
        {
            step.y = Mathf.Sign(value.y);
        }

        if (step == lastNavigateStep)
        {
            return;
        }

        lastNavigateStep = step;
        if (step != Vector2.zero)
        {
            uiControllable?.OnNavigate(step);
        }
    }

    private void OnDialogueCancel(bool isPressed)
    {
        if (dialoguePlayer != null)
        {
            dialoguePlayer.HandleCancelSkip(isPressed);
        }
    }

    private void OnSubmit()
    {
        uiControllable?.OnSubmit();
        if (dialoguePlayer != null)
        {
            dialoguePlayer.HandleSubmitSkip();
        }
    }

    /// <summary>
    /// Navigate, submit, cancel and tab go to this owner until another takes them or they are
    /// disabled.
    /// </summary>
    public void EnableUIControls(IInputControllable inputControllable)
    {
        uiControllable = inputControllable;
        lastNavigateStep = Vector2.zero;
        RefreshUIMap();
    }

    public void DisableUIControls()
    {
        uiControllable = null;
        RefreshUIMap();
    }

    /// <summary>
    /// Submit goes to the player's HandleSubmitSkip; cancel pressed and released to its
    /// HandleCancelSkip(true/false).
    /// </summary>
    public void EnableDialogueControls(BaseTimelinePlayer timelinePlayer)
    {
        dialoguePlayer = timelinePlayer;
        RefreshUIMap();
    }

    /// <summary>
    /// Only the player that holds the dialogue input can release it; it is told that cancel is up, as
    /// its release will not reach it.
    /// </summary>
    public void DisableDialogueControls(BaseTimelinePlayer timelinePlayer)
    {
        if (dialoguePlayer != timelinePlayer)
        {
            return;
        }

        dialoguePlayer.HandleCancelSkip(false);
        dialoguePlayer = null;
        RefreshUIMap();
    }

    private void RefreshUIMap()
    {
        var uiMap = inputActionAsset != null ? UIMap : null;
        if (uiMap == null)
        {
            return;
        }

        if (uiControllable != null || dialoguePlayer != null)
        {
            uiMap.Enable();
        }
        else
        {
            uiMap.Disable();
        }

        // The player's actions wait while a UI owner holds the input; a button still held when they come
        // back waits for its release.
        if (uiControllable != null)
        {
            PlayerMap.Disable();
        }
        else
        {
            PlayerMap.Enable();
        }
    }

    #endregion

    #region Bindings

    /// <summary>
    /// True when the two actions share a bound control.
    /// </summary>
    public bool AreBindingsSame(string firstActionName, string secondActionName)
    {
        var first = inputActionAsset?.FindAction(firstActionName);
        var second = inputActionAsset?.FindAction(secondActionName);
        if (first == null || second == null)
        {
            return false;
        }

        foreach (var firstBinding in first.bindings)
        {
            if (firstBinding.isComposite || string.IsNullOrEmpty(firstBinding.effectivePath))
            {
                continue;
            }

            foreach (var secondBinding in second.bindings)
            {
                if (!secondBinding.isComposite &&
                    string.Equals(firstBinding.effectivePath, secondBinding.effectivePath, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The index, within the action's bindings, of its first binding (the one processors such as
    /// the dead zone are put on), or -1 when there is no such action.
    /// </summary>
    public int GetBindingIndex(string actionName)
    {
        var action = inputActionAsset?.FindAction(actionName);
        if (action == null)
        {
            return -1;
        }

        var bindings = action.bindings;
        for (int i = 0; i < bindings.Count; i++)
        {
            if (!bindings[i].isComposite && !bindings[i].isPartOfComposite)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// The text of a binding slot, such as "Space", "LMB" or "A/D"; empty when the slot is unbound
    /// or missing.
    /// </summary>
    public string GetBindingDisplayString(string actionName, bool isGamepad, int slotIndex, string compositePart)
    {
        return GetBindingDisplayString(inputActionAsset?.FindAction(actionName), isGamepad, slotIndex, compositePart);
    }

    public string GetBindingDisplayString(string actionName, bool isGamepad, ActionMapType actionMapType, int slotIndex, string compositePart)
    {
        var map = inputActionAsset?.FindActionMap(actionMapType.ToString());
        return GetBindingDisplayString(map?.FindAction(actionName), isGamepad, slotIndex, compositePart);
    }

    private string GetBindingDisplayString(InputAction action, bool isGamepad, int slotIndex, string compositePart)
    {
        int index = FindBindingIndex(action, isGamepad, slotIndex, compositePart);
        if (index < 0)
        {
            return string.Empty;
        }

        return action.GetBindingDisplayString(index);
    }

    /// <summary>
    /// The control path a binding slot uses now, such as "&lt;Keyboard&gt;/space"; empty when the
    /// slot is unbound or missing.
    /// </summary>
    public string GetBindingPath(string actionName, bool isGamepad, int slotIndex, string compositePart)
    {
        var action = inputActionAsset?.FindAction(actionName);
        int index = FindBindingIndex(action, isGamepad, slotIndex, compositePart);
        if (index < 0)
        {
            return string.Empty;
        }

        return action.bindings[index].effectivePath ?? string.Empty;
    }

    /// <summary>
    /// Prepares a rebind of one binding slot to the next control actuated on the slot's devices
    /// (Escape cancels). The caller starts it and disposes of it. The action is off while the rebind
    /// runs. Null when the slot does not exist.
    /// </summary>
    public InputActionRebindingExtensions.RebindingOperation StartRebinding(string actionName, bool isGamepad,
        Action<InputActionRebindingExtensions.RebindingOperation> onComplete, Action onCancel, int slotIndex, string compositePart)
    {
        var action = inputActionAsset?.FindAction(actionName);
        int index = FindBindingIndex(action, isGamepad, slotIndex, compositePart);
        if (index < 0)
        {
            return null;
        }

        rebindingOperation?.Cancel();

        bool wasEnabled = action.enabled;
        action.Disable();

        var operation = action.PerformInteractiveRebinding(index)
            .WithCancelingThrough("<Keyboard>/escape")
            .WithMatchingEventsBeingSuppressed();

        if (isGamepad)
        {
            operation.WithControlsHavingToMatchPath("<Gamepad>");
        }
        else
        {
            operation.WithControlsHavingToMatchPath("<Keyboard>")
                .WithControlsHavingToMatchPath("<Mouse>")
                .WithControlsExcluding("<Mouse>/position")
                .WithControlsExcluding("<Mouse>/delta")
                .WithControlsExcluding("<Mouse>/scroll");
        }

        operation.OnComplete(completed =>
            {
                EndRebinding(completed, action, wasEnabled);
                onComplete?.Invoke(completed);
            })
            .OnCancel(canceled =>
            {
                EndRebinding(canceled, action, wasEnabled);
                onCancel?.Invoke();
            });

        rebindingOperation = operation;
        return operation;
    }

    private void EndRebinding(InputActionRebindingExtensions.RebindingOperation operation, InputAction action, bool wasEnabled)
    {
        if (rebindingOperation == operation)
        {
            rebindingOperation = null;
        }

        if (wasEnabled)
        {
            action.Enable();
        }
    }

    /// <summary>
    /// Unbinds every other binding slot of the same device group in the action's map that uses
    /// newPath, so one control drives one slot.
    /// </summary>
    public void RemoveBindingConflicts(string actionName, string newPath, bool isGamepad, int slotIndex, string compositePart)
    {
        var target = inputActionAsset?.FindAction(actionName);
        if (target == null || string.IsNullOrEmpty(newPath))
        {
            return;
        }

        int targetIndex = FindBindingIndex(target, isGamepad, slotIndex, compositePart);
        string group = isGamepad ? GamepadGroup : KeyboardMouseGroup;

        foreach (var action in target.actionMap.actions)
        {
            var bindings = action.bindings;
            for (int i = 0; i < bindings.Count; i++)
            {
                if (action == target && i == targetIndex)
                {
                    continue;
                }

                var binding = bindings[i];
                if (binding.isComposite || !HasGroup(binding.groups, group))
                {
                    continue;
                }

                if (string.Equals(binding.effectivePath, newPath, StringComparison.OrdinalIgnoreCase))
                {
                    action.ApplyBindingOverride(i, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Puts a binding slot back on its default control.
    /// </summary>
    public void ResetBinding(string actionName, bool isGamepad, int slotIndex, string compositePart)
    {
        var action = inputActionAsset?.FindAction(actionName);
        int index = FindBindingIndex(action, isGamepad, slotIndex, compositePart);
        if (index < 0)
        {
            return;
        }

        action.ApplyBindingOverride(index, (string)null);
    }

    public void SaveAllBindings()
    {
        if (inputActionAsset == null)
        {
            return;
        }

        ES3.Save(BindingsSaveKey, inputActionAsset.SaveBindingOverridesAsJson(), BindingsSavePath);
    }

    /// <summary>
    /// Replaces the current overrides with the saved ones; with nothing saved they stay as they are.
    /// </summary>
    public void ReloadAllBindings()
    {
        if (inputActionAsset == null)
        {
            return;
        }

        if (!ES3.FileExists(BindingsSavePath) || !ES3.KeyExists(BindingsSaveKey, BindingsSavePath))
        {
            return;
        }

        string json = ES3.Load<string>(BindingsSaveKey, BindingsSavePath);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        inputActionAsset.LoadBindingOverridesFromJson(json);
    }

    /// <summary>
    /// The index, within the action's bindings, of a binding slot: the slotIndex-th binding of the
    /// device's group, counting whole bindings (a composite counts once) when no part is given, or
    /// that part of the slotIndex-th composite. A part the action does not have is taken as no part.
    /// </summary>
    private static int FindBindingIndex(InputAction action, bool isGamepad, int slotIndex, string compositePart)
    {
        if (action == null || slotIndex < 0)
        {
            return -1;
        }

        string group = isGamepad ? GamepadGroup : KeyboardMouseGroup;
        var bindings = action.bindings;
        bool hasPart = false;
        int count = 0;

        for (int i = 0; i < bindings.Count; i++)
        {
            var binding = bindings[i];
            bool matches;
            if (string.IsNullOrEmpty(compositePart))
            {
                matches = !binding.isPartOfComposite && InGroup(bindings, i, group);
            }
            else
            {
                bool isPart = binding.isPartOfComposite && string.Equals(binding.name, compositePart, StringComparison.OrdinalIgnoreCase);
                hasPart |= isPart;
                matches = isPart && HasGroup(binding.groups, group);
            }

            if (!matches)
            {
                continue;
            }

            if (count == slotIndex)
            {
                return i;
            }
            count++;
        }

        if (!string.IsNullOrEmpty(compositePart) && !hasPart)
        {
            return FindBindingIndex(action, isGamepad, slotIndex, null);
        }

        return -1;
    }

    /// <summary>
    /// A composite belongs to the groups of its parts.
    /// </summary>
    private static bool InGroup(IReadOnlyList<InputBinding> bindings, int index, string group)
    {
        if (!bindings[index].isComposite)
        {
            return HasGroup(bindings[index].groups, group);
        }

        for (int i = index + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
        {
            if (HasGroup(bindings[i].groups, group))
            {
                return true;
            }
        }

        return false;
    }

    private static bool HasGroup(string groups, string group)
    {
        if (string.IsNullOrEmpty(groups))
        {
            return false;
        }

        foreach (var name in groups.Split(InputBinding.Separator))
        {
            if (string.Equals(name, group, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
