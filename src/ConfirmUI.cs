/*
 * A yes/no confirmation panel. Initialize sets the title either through a localized multi-state
 * text component on the same object or from plain text. It then lays the buttons out in a
 * two-column grid through the shared panel pattern and pushes the panel onto the caller's UI
 * stack. Navigation and submit are forwarded to that pattern. A chosen button runs the action
 * named by the ConfirmUIData event type, which acts only on the "yes" key. Every choice pops the
 * panel off the stack, and losing focus destroys its object.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class ConfirmUI : MonoPresenter, IInputControllableUI
{
    private OutGameButtonPannelPattern pannelPattern = new OutGameButtonPannelPattern();
    public OutGameButtonPannelPattern PannelPattern => pannelPattern;

    private OutGameButtonUI selectedButton;

    [SerializeField]
    private TMP_Text titleText;
    [SerializeField]
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();

    private IInputControllable inputControllable;
    public IInputControllableUI LinkedUI { get; set; }
    /// <summary>
    /// Kept for the panel's whole life because ExecuteButtonAction reads the event type, slot and
    /// callback from it when a button is chosen.
    /// </summary>
    public ConfirmUIData confirmUIData { get; private set; }

    private int stateIndex;

    public void Initialize(IInputControllable controllable, ConfirmUIData data)
    {
        inputControllable = controllable;
        confirmUIData = data;

        // translationIndex picks which localized state the title shows, whether or not a slot
        // parameter is added.
        stateIndex = data.translationIndex;

        LocalizedMultiStateTextUI localizedMultiStateText = GetComponent<LocalizedMultiStateTextUI>();
        if (localizedMultiStateText != null)
        {
            // A non-negative slot is shown one-based, so slot 0 fills the text parameter with 1.
            if (data.slot >= 0)
            {
                localizedMultiStateText.SetStateWithParameters(stateIndex, new object[] { data.slot + 1 });
            }
            else
            {
                localizedMultiStateText.SetState(stateIndex);
            }
        }
        else
        {
            // Used only when no localized component is on this object, and it needs titleText to
            // be assigned.
            titleText.text = confirmUIData.text;
        }

        // Two columns, so two buttons form one row and left/right moves between them. AttachViews
        // also selects the first button, which needs selectButtons to be non-empty.
        pannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 2);

        inputControllable.PushToUiStack(this);
    }

    public void TakeFocus()
    {
        pannelPattern.OnFocus();
    }

    public bool IsFocused() => pannelPattern.HasFocus;

    public void HandleNavigate(Vector2 direction)
    {
        pannelPattern.OnHandleNavigate(direction);
    }

    public void HandleSubmit()
    {
        pannelPattern.OnHandleSubmit(ExecuteButtonAction);
    }

    public void ReleaseFocus()
    {
        pannelPattern.OnReleaseFocus();
        // The panel destroys its own GameObject as soon as it loses focus, so nothing may use it
        // after ReleaseFocus.
        Destroy(gameObject);
    }

    public bool HandleCancel()
    {
        // Cancel takes no action of its own and only returns true.
        return true;
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        base.OnModelEvented(model, modelEventType);
        if (model is OutGameData outGameData)
        {
            if (modelEventType == ModelEventType.Init)
            {
                // The list is refilled from a copy taken before it is cleared.
                var buttons = selectButtons.ToArray();
                selectButtons.Clear();
                foreach (var button in buttons)
                {
                    selectButtons.Add(button);
                }
            }
        }
    }

    /// <summary>
    /// Pointer events from the buttons: hovering selects through the pattern, and a click runs the
    /// same action as submit but without the focus check that OnHandleSubmit makes.
    /// </summary>
    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);
        if (view is not OutGameButtonUI button)
            return;
        switch (viewEventType)
        {
            case ViewEventType.Select:
                pannelPattern.HandleSelection(button);
                break;
            case ViewEventType.Click:
                ExecuteButtonAction(button);
                break;
        }
    }

    private void ExecuteButtonAction(OutGameButtonUI button)
    {
        // Each case acts only on the "yes" key. Any other key skips straight to the pop below.
        switch (confirmUIData.confirmEventType)
        {
            case ConfirmEventType.ExitGame:
                ExitGameAction(button);
                break;
            case ConfirmEventType.DeleteSaveFile:
                DeleteSaveFileAction(button);
                break;
            case ConfirmEventType.Go2Title:
                if (button.Key == "yes")
                {
                    // The whole UI stack is emptied before the main menu scene is loaded, not just
                    // this panel.
                    inputControllable.ClearUiStack();
                    Singleton<GameManager>.Instance.MainMenuScene();
                }
                break;
            case ConfirmEventType.ChangeStoryMode:
                if (button.Key == "yes")
                {
                    // Story mode also sets the player's HP to 3. Both the out-game and in-game
                    // data are then saved before the optional callback runs.
                    Singleton<GameManager>.Instance.DataManager.OutGameData.IsStoryMode = true;
                    Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRunTimeData.SetPlayerHp(3);
                    Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
                    Singleton<GameManager>.Instance.DataManager.SaveInGameData();
                    confirmUIData.onConfirm?.Invoke();
                }
                break;
        }
        // Reached for every event type and every key, so the panel is popped on both yes and no.
        inputControllable.PopFromUiStack();
    }
    
    #region 실제 기능 메서드

    private void ExitGameAction(OutGameButtonUI button)
    {
        if (button.Key == "yes")
        {
            // Application.Quit has no effect in the editor; in a build it closes the player.
            Application.Quit();
        }
    }

    private void DeleteSaveFileAction(OutGameButtonUI button)
    {
        if (button.Key == "yes")
        {
            // The slot comes from the data the panel was opened with, not from the button.
            Singleton<GameManager>.Instance.DataManager.DeleteSaveDataFile(confirmUIData.slot);
        }
    }
    #endregion
}
