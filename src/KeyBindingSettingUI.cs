/*
 * Drives the key binding settings screen, which holds several rebind panels keyed by name and
 * shows one at a time. Initialize prepares every panel, shows the "keyboard" panel, builds the
 * navigation list and subscribes to each rebind button's completion event; OnDisable removes those
 * subscriptions. A click or submit on a tab swaps the visible panel, the "default" button resets
 * bindings, and any other button starts a rebind. After each rebind the matching panel's rows are
 * rechecked, lighting a warning for any action with both slots unbound, and cancel is refused
 * while such a row exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelvaBex.SerializableDictionary;

public class KeyBindingSettingUI : SettingUIBase
{
    public OutGameButtonPannelPattern PannelPattern { get; private set; } = new OutGameButtonPannelPattern();

    /// <summary>
    /// Panels are found by button Key and by the literal keys "keyboard" and "gamepad", so entries
    /// with exactly those names must exist for startup, tab switching and warning checks to find
    /// them.
    /// </summary>
    [SerializeField] private SerializableDictionary<string, RebindActionPannelUI> pannelUIs = new SerializableDictionary<string, RebindActionPannelUI>();
    [SerializeField] private ResetKeySettings resetKeySettings;
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    [SerializeField] private OutGameButtonUI keyboardTabButton;
    [SerializeField] private OutGameButtonUI gamePadTabButton;
    [SerializeField] private OutGameButtonUI defaultButton;

    /// <summary>
    /// The panel whose buttons currently form the navigation list; it stays null until the first
    /// Initialize.
    /// </summary>
    private RebindActionPannelUI currentPannelUI;

    private void OnDisable()
    {
        UnsubscribeFromRebindEvents();
    }

    public void Initialize(IInputControllable controllable)
    {
        inputControllable = controllable;

        // Every panel is initialized before any panel is shown, because SetActive(true) walks the
        // panel's rebind list, and only Initialize creates that list.
        foreach (var kvp in pannelUIs)
        {
            kvp.Value.Initialize();
        }

        // On a repeat call the tab chosen earlier stays visible; the keyboard panel is forced only
        // when no panel has been chosen yet.
        if (currentPannelUI == null || currentPannelUI.PannelObject == null)
        {
            currentPannelUI = pannelUIs["keyboard"];
            currentPannelUI.SetActive(true);
        }
        SettingPattern();

        SubscribeToRebindEvents();

        gameObject.SetActive(true);
        inputControllable.PushToUiStack(this);
    }

    /// <summary>
    /// Rebuilds the navigation list in a fixed order: the two tab buttons, then the visible panel's
    /// buttons, then the default button. It must run again whenever the visible panel changes, or
    /// the list would still hold the hidden panel's buttons.
    /// </summary>
    private void SettingPattern()
    {
        selectButtons.Clear();
        selectButtons.Add(keyboardTabButton);
        selectButtons.Add(gamePadTabButton);
        selectButtons.AddRange(currentPannelUI.OutGameButtons);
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

    /// <summary>
    /// While any action on any panel has both slots unbound, cancel is refused: the screen pushes
    /// itself back onto the UI stack and returns false, so the player cannot leave with an action
    /// that has no binding.
    /// </summary>
    public override bool HandleCancel()
    {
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

    /// <summary>
    /// The button's Key decides the action, checked in this order: "default" resets bindings, a key
    /// that matches a panel name switches tabs, and any other button is treated as a rebind button
    /// and must carry a RebindActionUI component.
    /// </summary>
    private void OnButtonExecuted(OutGameButtonUI button)
    {
        if (button.Key == "default")
        {
            resetKeySettings.ResetKeySetting();
            return;
        }

        if (pannelUIs.ContainsKey(button.Key))
        {
            // The old panel is hidden before the new one is shown and the list is rebuilt. The tab
            // button is then reselected so focus stays on it after the list changes.
            currentPannelUI.SetActive(false);
            currentPannelUI = pannelUIs[button.Key];
            currentPannelUI.SetActive(true);
            SettingPattern();

            PannelPattern.HandleSelection(button);
            return;
        }

        var rebindUI = button.GetComponent<RebindActionUI>();
        rebindUI.StartRebinding();
    }

    #region Warning Update Logic
    /// <summary>
    /// Listeners go on every panel, not only the visible one, so a rebind that finishes on any
    /// panel refreshes that panel's warnings.
    /// </summary>
    private void SubscribeToRebindEvents()
    {
        if (pannelUIs == null) return;

        foreach (var panel in pannelUIs.Values)
        {
            if (panel == null || panel.OutGameButtons == null) continue;

            foreach (var button in panel.OutGameButtons)
            {
                var rebindUI = button.GetComponent<RebindActionUI>();
                if (rebindUI != null)
                {
                    rebindUI.OnKeyChangComplete.AddListener(CheckEmptySlots);
                }
            }
        }
    }

    private void UnsubscribeFromRebindEvents()
    {
        if (pannelUIs == null) return;

        foreach (var panel in pannelUIs.Values)
        {
            if (panel == null || panel.OutGameButtons == null) continue;

            foreach (var button in panel.OutGameButtons)
            {
                var rebindUI = button.GetComponent<RebindActionUI>();
                if (rebindUI != null)
                {
                    rebindUI.OnKeyChangComplete.RemoveListener(CheckEmptySlots);
                }
            }
        }
    }

    private void CheckEmptySlots(OutGameButtonUI changedButton)
    {
        var rebindUI = changedButton.GetComponent<RebindActionUI>();
        if (rebindUI == null) return;

        // The panel is picked from the changed slot's mode, not from the visible tab, so keyboard
        // slots must live under "keyboard" and gamepad slots under "gamepad".
        string panelKey = rebindUI.IsGamePad ? "gamepad" : "keyboard";

        if (!pannelUIs.ContainsKey(panelKey)) return;

        var panel = pannelUIs[panelKey];
        if (panel == null || panel.OutGameButtons == null) return;

        CheckAllActionsInPanel(panel, rebindUI.IsGamePad);
    }

    private void CheckAllActionsInPanel(RebindActionPannelUI panel, bool isGamePad)
    {
        if (panel == null || panel.OutGameButtons == null) return;

        // Only slots of the requested mode are kept, in the panel's button order; the row index
        // below depends on that order.
        var panelRebindActions = panel.OutGameButtons
            .Select(b => b.GetComponent<RebindActionUI>())
            .Where(r => r != null && r.IsGamePad == isGamePad)
            .ToList();

        var actionGroups = panelRebindActions.GroupBy(r => new { r.ActionName, r.CompositePart });

        foreach (var group in actionGroups.ToList())
        {
            var slots = group.ToList();
            // An action counts as a row only when it has exactly two slots; groups of one or three
            // are skipped and their warnings stay as they were.
            if (slots.Count != 2) continue;

            // An empty composite part is changed to null before the binding path is requested.
            string compositePart = string.IsNullOrEmpty(group.Key.CompositePart) ? null : group.Key.CompositePart;
            int emptyCount = 0;
            foreach (var slot in slots)
            {
                string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(slot.ActionName, slot.IsGamePad, slot.SlotIndex, compositePart);
                if (string.IsNullOrEmpty(path))
                    emptyCount++;
            }

            var firstSlot = slots.OrderBy(s => s.SlotIndex).First();
            // The row index assumes two slots per row, laid out in order. With slots A0, A1, B0,
            // B1, action B's first slot is at index 2, so B maps to warning row 1.
            int rowIndex = panelRebindActions.IndexOf(firstSlot) / 2;
            // The warning lights only when both slots are empty; a single bound slot clears it.
            UpdateWarningColor(panel, rowIndex, emptyCount == 2);
        }
    }

    private void UpdateWarningColor(RebindActionPannelUI panel, int rowIndex, bool isEmpty)
    {
        // Warnings are written on the panel that was checked. An out-of-range row is ignored.
        if (panel == null || panel.warningObj == null) return;
        if (rowIndex < 0 || rowIndex >= panel.warningObj.Count) return;

        panel.warningObj[rowIndex].color = isEmpty ? Color.white : Color.clear;
    }

    /// <summary>
    /// Applies the same two-slot rule as the per-panel check, but writes no warnings and stops at
    /// the first row whose two slots are both empty.
    /// </summary>
    private bool HasAnyEmptySlots()
    {
        if (pannelUIs == null) return false;

        // Both keyboard and gamepad rows are checked on every panel, not just the visible one.
        bool[] padModes = new bool[] { false, true };
        foreach (var (panel, isGamePad) in pannelUIs.Values
            .Where(p => p != null && p.OutGameButtons != null)
            .SelectMany(p => padModes.Select(m => (p, m))))
        {
            var panelRebindActions = panel.OutGameButtons
                .Select(b => b.GetComponent<RebindActionUI>())
                .Where(r => r != null && r.IsGamePad == isGamePad)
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
                    string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(slot.ActionName, slot.IsGamePad, slot.SlotIndex, compositePart);
                    if (string.IsNullOrEmpty(path))
                        emptyCount++;
                }

                if (emptyCount == 2)
                    return true;
            }
        }
        return false;
    }
    #endregion
}
