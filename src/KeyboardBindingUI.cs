/*
 * Drives a keyboard-only binding screen built on one rebind panel. Initialize prepares and shows
 * the panel, builds the navigation list, subscribes to the completion events of keyboard slots and
 * pushes the screen onto the UI stack; NonFocusInitialize only shows it, which is how the options
 * menu previews it. A submit or click either resets all bindings and clears the warnings, or
 * starts a rebind. After each keyboard rebind every row is rechecked, and cancel is refused while
 * any action has both slots unbound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class KeyboardBindingUI : SettingUIBase
{
    public OutGameButtonPannelPattern PannelPattern { get; private set; } = new OutGameButtonPannelPattern();
    [SerializeField] private ResetKeySettings resetKeySettings;
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    [SerializeField] private OutGameButtonUI defaultButton;
    [SerializeField] private RebindActionPannelUI pannelUI;

    private void OnDisable()
    {
        UnsubscribeFromRebindEvents();
    }

    public void Initialize(IInputControllable controllable)
    {
        inputControllable = controllable;

        // The panel must be initialized before SetActive(true), because showing it refreshes the
        // text of the rebind list that Initialize builds.
        pannelUI.Initialize();
        pannelUI.SetActive(true);

        SettingPattern();

        SubscribeToRebindEvents();

        gameObject.SetActive(true);
        inputControllable.PushToUiStack(this);
    }

    /// <summary>
    /// Shows the panel without subscribing, building navigation or pushing onto the UI stack.
    /// OptionUI calls this while the cursor is only moving over categories.
    /// </summary>
    public void NonFocusInitialize()
    {
        pannelUI.Initialize();
        pannelUI.SetActive(true);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Navigation order is the panel's buttons followed by the default button; this screen has no
    /// tab buttons.
    /// </summary>
    private void SettingPattern()
    {
        selectButtons.Clear();
        selectButtons.AddRange(pannelUI.OutGameButtons);
        selectButtons.Add(defaultButton);

        PannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 2);
    }

    public override void TakeFocus()
    {
        PannelPattern.OnFocus();
    }

    public override void ReleaseFocus()
    {
        PannelPattern.OnReleaseFocusNonVisualUpdate();
        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons);
    }

    public override bool HandleCancel()
    {
        // While any keyboard action has both slots empty, cancel is refused: the screen pushes
        // itself back onto the UI stack and returns false.
        if (HasAnyEmptySlots())
        {
            inputControllable.PushToUiStack(this);
            return false;
        }

        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons);
        return true;
    }

    public override bool IsFocused() => false;

    public override void HandleNavigate(Vector2 direction)
    {
        PannelPattern.OnHandleNavigate(direction);
    }

    public override void HandleSubmit()
    {
        PannelPattern.OnHandleSubmit(OnButtonExecuted);
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);

        if (view is not OutGameButtonUI outGameButtonUI) return;

        switch (viewEventType)
        {
            case ViewEventType.Select:
                PannelPattern.HandleSelection(outGameButtonUI);
                break;
            case ViewEventType.Click:
                OnButtonExecuted(outGameButtonUI);
                break;
        }
    }

    private void OnButtonExecuted(OutGameButtonUI button)
    {
        if (button.Key == "default")
        {
            resetKeySettings.ResetKeySetting();
            // After a reset every warning image is cleared at once, without rechecking the rows.
            ClearAllWarnings();
            return;
        }

        var rebindUI = button.GetComponent<RebindActionUI>();
        rebindUI.StartRebinding();
    }

    #region Warning Update Logic
    private void ClearAllWarnings()
    {
        if (pannelUI == null || pannelUI.warningObj == null) return;

        foreach (var warningImage in pannelUI.warningObj)
        {
            if (warningImage != null)
            {
                warningImage.color = Color.clear;
            }
        }
    }

    private void SubscribeToRebindEvents()
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return;

        foreach (var button in pannelUI.OutGameButtons)
        {
            var rebindUI = button.GetComponent<RebindActionUI>();
            // Gamepad slots are skipped, so only keyboard rebinds trigger the row check. The
            // unsubscribe loop uses the same filter, so it removes exactly these listeners.
            if (rebindUI != null && !rebindUI.IsGamePad)
            {
                rebindUI.OnKeyChangComplete.AddListener(CheckEmptySlots);
            }
        }
    }

    private void UnsubscribeFromRebindEvents()
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return;

        foreach (var button in pannelUI.OutGameButtons)
        {
            var rebindUI = button.GetComponent<RebindActionUI>();
            if (rebindUI != null && !rebindUI.IsGamePad)
            {
                rebindUI.OnKeyChangComplete.RemoveListener(CheckEmptySlots);
            }
        }
    }

    private void CheckEmptySlots(OutGameButtonUI changedButton)
    {
        var rebindUI = changedButton.GetComponent<RebindActionUI>();
        if (rebindUI == null || rebindUI.IsGamePad) return;

        // Any keyboard change rechecks every row, not only the row that changed.
        CheckAllActionsInPanel();
    }

    private void CheckAllActionsInPanel()
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return;

        var panelRebindActions = pannelUI.OutGameButtons
            .Select(b => b.GetComponent<RebindActionUI>())
            .Where(r => r != null && !r.IsGamePad)
            .ToList();

        var actionGroups = panelRebindActions.GroupBy(r => new { r.ActionName, r.CompositePart });

        foreach (var group in actionGroups.ToList())
        {
            var slots = group.ToList();
            // Only actions with exactly two slots form a row; other actions keep whatever warning
            // they already had.
            if (slots.Count != 2) continue;

            string compositePart = string.IsNullOrEmpty(group.Key.CompositePart) ? null : group.Key.CompositePart;
            int emptyCount = 0;
            foreach (var slot in slots)
            {
                // The binding path is always requested in keyboard mode, which matches the filter
                // above.
                string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(slot.ActionName, false, slot.SlotIndex, compositePart);
                if (string.IsNullOrEmpty(path))
                    emptyCount++;
            }

            var firstSlot = slots.OrderBy(s => s.SlotIndex).First();
            // The row is the first slot's position in the filtered list, halved. With A0, A1, B0,
            // B1, action B starts at index 2 and lights warning row 1.
            int rowIndex = panelRebindActions.IndexOf(firstSlot) / 2;
            UpdateWarningColor(rowIndex, emptyCount == 2);
        }
    }

    private void UpdateWarningColor(int rowIndex, bool isEmpty)
    {
        if (pannelUI == null || pannelUI.warningObj == null) return;
        // Rows past the last warning image are ignored, so a panel with fewer images than actions
        // shows no warning for the extra actions.
        if (rowIndex < 0 || rowIndex >= pannelUI.warningObj.Count) return;

        pannelUI.warningObj[rowIndex].color = isEmpty ? Color.white : Color.clear;
    }

    /// <summary>
    /// Uses the same row test as the check above, but changes nothing and stops at the first action
    /// with both slots empty.
    /// </summary>
    private bool HasAnyEmptySlots()
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return false;

        var panelRebindActions = pannelUI.OutGameButtons
            .Select(b => b.GetComponent<RebindActionUI>())
            .Where(r => r != null && !r.IsGamePad)
            .ToList();

        var actionGroups = panelRebindActions.GroupBy(r => new { r.ActionName, r.CompositePart });

        foreach (var group in actionGroups.ToList())
        {
            var slots = group.ToList();
            if (slots.Count != 2) continue;

            string compositePart = string.IsNullOrEmpty(group.Key.CompositePart) ? null : group.Key.CompositePart;
            int emptyCount = 0;
            foreach (var slot in slots)
            {
                string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(slot.ActionName, false, slot.SlotIndex, compositePart);
                if (string.IsNullOrEmpty(path))
                    emptyCount++;
            }

            if (emptyCount == 2)
                return true;
        }

        return false;
    }
    #endregion

    private void OnDestroy()
    {
        // The model is removed only when both the manager and its setting manager are non-null;
        // otherwise destruction skips the removal.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameSettingManager != null)
        {
            this.RemoveModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        }
    }
}
