/*
 * Root panel of the main menu. Initialize attaches the buttons in one column, pushes the panel
 * onto the UI stack and selects the first button. Input is then forwarded to the shared panel
 * pattern. A chosen key opens a child panel (load, game mode, options or credits), cycles the
 * language, asks to exit through a confirmation panel, or opens an external web page. Child panels
 * get the same input controller, so they push onto the same stack.
 */
using System;
using System.Collections.Generic;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class MainMenuUI : MonoPresenter, IInputControllableUI
{
    private OutGameButtonPannelPattern pannelPattern = new OutGameButtonPannelPattern();
    public OutGameButtonPannelPattern PannelPattern => pannelPattern;

    [SerializeField]
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    
    [SerializeField]
    private LoadUI loadUI;

    [SerializeField]
    private OptionUI optionUI;

    [SerializeField]
    private GameModeSelectUI gameModeSelectUI;
    
    [SerializeField]
    private CreditUI creditUI;

    private IInputControllable inputControllable;
    public IInputControllableUI LinkedUI { get; set; }

    public void Initialize(IInputControllable controllable)
    {
        inputControllable = controllable;
        // One column makes the menu a vertical list, where up and down move and wrap between
        // buttons.
        pannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 1);
        inputControllable.PushToUiStack(this);
        // AttachViews has already selected the first button; this call selects it again.
        pannelPattern.HandleSelection(selectButtons[0]);
    }

    public void TakeFocus()
    {
        pannelPattern.OnFocus();
    }

    public void ReleaseFocus()
    {
        pannelPattern.OnReleaseFocus();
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
    
    public bool HandleCancel()
    {
        // Cancel returns true without closing anything.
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
        switch (button.Key)
        {
            case "playGame":
                OnClickStartGame();
                break;
            case "options":
                OnClickOptions();
                break;
            case "language":
                OnClickLanguage();
                break;
            case "credit":
                OnClickCredit();
                break;
            case "exitGame":
                OnClickExitGame();
                break;
            case "discord":
                // The link keys open pages in the system browser through Application.OpenURL.
                Application.OpenURL("https://discord.gg/example-invite");
                break;
            case "steam":
                Application.OpenURL("https://store.steampowered.com/app/3910680/INARI/?beta=0");
                break;
            case "kickStarter":
                Application.OpenURL("https://www.kickstarter.com/projects/example-creator/inari");
                break;

        }
    }


    #region 이벤트 함수

    private void OnClickLanguage()
    {
        // Reads the locales configured in the Unity Localization settings; with none, a warning is
        // logged and the language stays as is.
        var locales = LocalizationSettings.AvailableLocales.Locales;
        if (locales == null || locales.Count == 0)
        {
            Debug.LogWarning("사용 가능한 언어(Locale)를 찾을 수 없습니다!");
            return;
        }

        var current = LocalizationSettings.SelectedLocale;
        int currentIndex = locales.IndexOf(current);
        // Cycles through the list: with 3 locales, index 2 wraps to 0. A current locale missing
        // from the list gives IndexOf -1, which moves to index 0.
        int nextIndex = (currentIndex + 1) % locales.Count;
        LocalizationSettings.SelectedLocale = locales[nextIndex];
        
    }

    private void OnClickCredit()
    {
        creditUI.Initialize(inputControllable);
    }


    private void OnClickStartGame()
    {
        // Any existing save leads to the slot list; otherwise mode selection opens directly.
        if (Singleton<GameManager>.Instance.DataManager.IsExistSaveDataFile())
        {
            loadUI.Initialize(inputControllable);
            return;
        }

        // With no save yet, the new game goes into the first slot.
        gameModeSelectUI.Initialize(inputControllable, 0);
    }
    
    private void OnClickOptions()
    {
        optionUI.Initialize(inputControllable);
    }

    private async void OnClickExitGame()
    {
        // The confirmation panel is created asynchronously under this menu and opened with the
        // exit event and translationIndex 0. Its text is used only when the panel has no localized
        // text component.
        var confirmUI = await Instiantiate.CreateAsync<ConfirmUI>("ConfirmPannel", transform);
        confirmUI.Initialize(
            inputControllable,
            new ConfirmUIData()
            {
                text = "게임을 종료하시겠습니까?",
                confirmEventType = ConfirmEventType.ExitGame,
                translationIndex = 0
            });
    }

    #endregion
}
