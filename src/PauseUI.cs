/*
 * Runs the pause menu as one entry on a PauseInputManager UI stack. Initialize enables the
 * buttons, registers them as views and pushes this menu onto the stack, which in the base stack
 * calls TakeFocus. TakeFocus and ReleaseFocus show the object and refresh the focus visuals.
 * Keyboard navigation moves a wrapping index over the buttons, and clicks and hovers move the same
 * index. ExecuteButtonAction dispatches on each button's Key to resume, open the options, or ask
 * for confirmation before going to the main menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Sprites;

public class PauseUI : MonoPresenter, IInputControllableUI
{
    public IInputControllableUI LinkedUI { get; set; } = null;
    
    [SerializeField]
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    [SerializeField]
    private OptionUI optionUI;

    private bool hasFocus = false;

    private int currentFocusedIndex = -1;
    private float enableBuffer = 0f;

    private OutGameButtonUI selectedButton { get; set; }

    public PauseInputManager InputControllable { get; private set; } = null;

    public void Initialize(IInputControllable controllable)
    {
        // Any other controllable is ignored, which leaves InputControllable null and the buttons
        // unregistered.
        if (controllable is PauseInputManager pauseInputManager)
        {
            InputControllable = pauseInputManager;

            foreach (var item in selectButtons)
            {
                item.SetEnable(true);
                AddView(item);
            }

            InputControllable.PushToUiStack(this);

            AddModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        }
    }

    public void TakeFocus()
    {
        // Input System이 생성될 떄, 진입한다. 일종의 부가적인 부분
        hasFocus = true;

        gameObject.SetActive(true);

        // The first focus lands on the first button; later focus keeps the previous index, so the
        // menu reopens on the last highlighted button.
        if (currentFocusedIndex < 0 && selectButtons.Count > 0)
        {
            currentFocusedIndex = 0;
        }

        VelvaBex.RunTime.UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);

        // Replays the settings data as an Init event, so each focus re-runs the Init handling
        // below.
        OnModelEvented(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, ModelEventType.Init);
    }

    public void ReleaseFocus()
    {
        // 해당 input system이 제거될 때, 진입한다.
        hasFocus = false;
        VelvaBex.RunTime.UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
    }

    public bool IsFocused()
    {
        return false;
    }

    /// <summary>
    /// Only the vertical axis counts, with a 0.5 dead band. Up from index 0 wraps to the last
    /// button and down from the last wraps to 0, e.g. with 3 buttons up from 0 gives 2 and down
    /// from 2 gives 0.
    /// </summary>
    public void HandleNavigate(Vector2 direction)
    {
        if (selectButtons.Count == 0) return;

        int origin = currentFocusedIndex;

        if (direction.y > 0.5f)
        {
            currentFocusedIndex--;
            if (currentFocusedIndex < 0) currentFocusedIndex = selectButtons.Count - 1;
        }
        else if (direction.y < -0.5f)
        {
            currentFocusedIndex++;
            if (currentFocusedIndex >= selectButtons.Count) currentFocusedIndex = 0;
        }

        // Visuals and selection change only when the index moved, so horizontal or weak input does
        // nothing.
        if (origin != currentFocusedIndex)
        {
            VelvaBex.RunTime.UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
            HandleSelection(selectButtons[currentFocusedIndex]);
        }
    }

    public void HandleSubmit()
    {
        // Ignored while another UI holds focus; the range check below also covers the initial
        // index of -1.
        if (!hasFocus) return;

        // Mouse hover updates index, so we can rely on currentFocusedIndex
        if (currentFocusedIndex >= 0 && currentFocusedIndex < selectButtons.Count)
        {
            HandleSelection(selectButtons[currentFocusedIndex]);
            ExecuteButtonAction(selectButtons[currentFocusedIndex]);
        }
    }

    /// <summary>
    /// Returning true lets the stack owner pop this menu when cancel is pressed.
    /// </summary>
    public bool HandleCancel()
    {
        // 슬라이더나 드롭다운 같은 요소가 나중에 추가되면 이곳에서 체크
        return true;
    }

    // --- MVP Events ---
    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);
        if (model is not OutGameData outGameData) return;

        if (modelEventType == ModelEventType.Init)
        {
            // The list is refilled from a copy taken before it is cleared.
            var items = selectButtons.ToArray();
            selectButtons.Clear();
            foreach (var item in items)
            {
                selectButtons.Add(item);
            }
        }
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);

        if (view is not OutGameButtonUI ui)
        {
            return;
        }

        // A hover or a click moves the navigation index to this button, so the next keyboard step
        // continues from the pointer; IndexOf gives -1 for a button not in the list.
        currentFocusedIndex = selectButtons.IndexOf(ui);

        switch (viewEventType)
        {
            case ViewEventType.Click:
                HandleSelection(ui);
                ExecuteButtonAction(ui);
                break;

            case ViewEventType.Select:
                VelvaBex.RunTime.UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
                break;
        }
    }

    private void ExecuteButtonAction(OutGameButtonUI button)
    {
        string interactableType = button.Key;

        // Keys other than resume, option and mainMenu do nothing.
        switch (interactableType)
        {
            case "resume":
                // Popping this menu releases its focus and hands focus to whatever UI is below it
                // on the stack.
                InputControllable.PopFromUiStack();
                break;

            case "option":
                optionUI.Initialize(InputControllable);
                break;

            case "mainMenu":
                Go2MainMenu();
                break;
        }
    }

    /// <summary>
    /// Keeps at most one button marked as selected by unmarking the previous one first.
    /// </summary>
    private void HandleSelection(OutGameButtonUI button)
    {
        if (selectedButton != null)
        {
            selectedButton.Selected(false);
        }

        selectedButton = button;
        selectedButton.Selected(true);
    }
    
    private async void Go2MainMenu()
    {
        // The confirm panel is created asynchronously under this object's grandparent; because the
        // method is async void, callers cannot wait for it.
        ConfirmUI confirmView = (await VelvaBex.RunTime.Instiantiate.CreateAsync<ConfirmUI>("ConfirmPannel", transform.parent.parent));

        ConfirmUIData confirmUIData = new ConfirmUIData()
        {
            text = "메인 메뉴로 돌아가시겠습니까?",
            confirmEventType = ConfirmEventType.Go2Title,
            translationIndex = 2
        };

        // The panel receives the same input manager and a Go2Title confirm event.
        confirmView.Initialize(InputControllable, confirmUIData);
    }
}
