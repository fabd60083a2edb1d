/*
 * A panel offering story or normal mode for a new game in a given save slot. Initialize records
 * the slot, attaches the buttons in two columns through the shared panel pattern, pushes the panel
 * onto the UI stack and shows it. Focus, navigation and submit are forwarded to the pattern.
 * Choosing a mode starts the first game in the recorded slot, plays the start sound and fades the
 * background music out. Cancelling only hides the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameModeSelectUI : MonoPresenter, IInputControllableUI
{
    
    [SerializeField] 
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    
    private OutGameButtonPannelPattern panelPattern = new OutGameButtonPannelPattern();

    private IInputControllable inputControllable;
    
    /// <summary>
    /// The slot the new game goes into: LoadUI passes the focused row and MainMenuUI passes 0.
    /// </summary>
    private int savedFileIndex;
    
    public void Initialize(IInputControllable controllable, int defaultSelectIndex = 0)
    {
        savedFileIndex = defaultSelectIndex;
        inputControllable = controllable;
        panelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 2);
        inputControllable.PushToUiStack(this);
        gameObject.SetActive(true);
    }
    
    public IInputControllableUI LinkedUI { get; set; }
    public void TakeFocus()
    {
        panelPattern.OnFocus();
    }
    
    public void ReleaseFocus()
    {
        // Unlike ConfirmUI, losing focus leaves this object alive.
        panelPattern.OnReleaseFocus();
    }

    public bool IsFocused() => panelPattern.HasFocus;

    public void HandleNavigate(Vector2 direction)
    {
        panelPattern.OnHandleNavigate(direction);
    }

    public void HandleSubmit()
    {
        panelPattern.OnHandleSubmit(ExecuteButtonAction);
    }

    public bool HandleCancel()
    {
        gameObject.SetActive(false);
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

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);
        if (view is not OutGameButtonUI button)
            return;
        switch (viewEventType)
        {
            case ViewEventType.Click:
                ExecuteButtonAction(button);
                break;
            case ViewEventType.Select:
                panelPattern.HandleSelection(button);
                break;
        }
    }

    private void ExecuteButtonAction(OutGameButtonUI button)
    {
        // Keys other than the two mode keys do nothing.
        switch (button.Key)
        {
            case "storyMode":
                FirstStartGame(true);
                break;
            case "normalMode":
                FirstStartGame(false);
                break;
        }
    }
    
    #region 실제 기능 메서드
    
    private void FirstStartGame(bool isStoryMode)
    {
        // The slot and mode are handed to the game manager before the sound plays and the music
        // stops.
        Singleton<GameManager>.Instance.FirstGameStarted(savedFileIndex, isStoryMode);
        Singleton<FmodSfxPool>.Instance.PlaySound("OutGameStart",transform,Singleton<FmodSfxPool>.Instance.SoundProfile.UI, false, false);
        Singleton<BGMManager>.Instance.StopBGM(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }


    #endregion
    
}
