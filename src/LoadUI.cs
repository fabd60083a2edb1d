/*
 * Save-slot screen. Each of four slots is one row of a two-column grid, and the focused row index
 * doubles as the slot number. Every time the panel takes focus, it rereads which slots hold a save
 * and switches each row between its new-game title and its load title with the save's time text.
 * The load key continues an existing save, or opens mode selection for an empty slot. The delete
 * key opens a confirmation panel bound to the slot.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LoadUI : MonoPresenter, IInputControllableUI
{
    private OutGameButtonPannelPattern pannelPattern = new OutGameButtonPannelPattern();
    public OutGameButtonPannelPattern PannelPattern => pannelPattern;
    [SerializeField]
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>();
    
    [SerializeField]
    private GameModeSelectUI gameModeSelectUI;
    
    /// <summary>
    /// These three lists are indexed by slot and need at least four entries each, to match the loop
    /// in SyncLoadFileInfo.
    /// </summary>
    [SerializeField]
    private List<TextMeshProUGUI> newGameTitle = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<TextMeshProUGUI> loadTitle = new List<TextMeshProUGUI>();
    [SerializeField]
    private List<TMP_Text> loadInfo = new List<TMP_Text>();

    private IInputControllable inputControllable;
    public IInputControllableUI LinkedUI { get; set; }

    public void Initialize(IInputControllable controllable)
    {
        inputControllable = controllable;
        pannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 2);
        inputControllable.PushToUiStack(this);
        gameObject.SetActive(true);
    }

    private void SyncLoadFileInfo()
    {
        // Slots 0 to 3 are checked; an empty slot shows only its new-game title.
        for (int i = 0; i < 4; i++)
        {
            if (!Singleton<GameManager>.Instance.DataManager.HasSaveDataFile(i))
            {
                newGameTitle[i].gameObject.SetActive(true);
                loadTitle[i].gameObject.SetActive(false);
                loadInfo[i].gameObject.SetActive(false);
            }
            else
            {
                Singleton<GameManager>.Instance.DataManager.GetOutGameData(i, out var saveData);
                // The load title is switched by the save's trigger name only when that name is set
                // and the text has a LocalizedMultiStateTextUI; otherwise it keeps its previous
                // state.
                if (!string.IsNullOrEmpty(saveData.SaveTriggerName))
                {
                    if (loadTitle[i].TryGetComponent<LocalizedMultiStateTextUI>(out var localizedText))
                    {
                        localizedText.SetStateByKey(saveData.SaveTriggerName);
                    }
                }

                // The info text shows the save file's time string.
                loadInfo[i].text = saveData.DataFileTime;
                
                newGameTitle[i].gameObject.SetActive(false);
                loadTitle[i].gameObject.SetActive(true);
                loadInfo[i].gameObject.SetActive(true);
            }
        }
    }

    public void TakeFocus()
    {
        // Refreshed on every focus, so a row reflects a deleted or new save the next time this
        // panel takes focus.
        SyncLoadFileInfo();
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
    }

    public bool HandleCancel()
    {
        gameObject.SetActive(false);
        return true;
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
            case "load":
                // Called before the slot is checked, so it runs on both branches below.
                Singleton<GameManager>.Instance.PlayerStateMachine.OnFirstGameStarted();

                // An empty slot under the focused row opens mode selection for that slot instead
                // of loading.
                if (!Singleton<GameManager>.Instance.DataManager.HasSaveDataFile(pannelPattern.GetCurrentRowIndex()))
                {
                    gameModeSelectUI.Initialize(inputControllable,  pannelPattern.GetCurrentRowIndex());
                    break;
                }
                // A slot with a save moves into the game for that slot, then plays the start sound
                // and fades the music out.
                Singleton<GameManager>.Instance.MainMenu2MoveScene(pannelPattern.GetCurrentRowIndex());
                Singleton<FmodSfxPool>.Instance.PlaySound("OutGameStart",transform,Singleton<FmodSfxPool>.Instance.SoundProfile.UI, true, false);
                Singleton<BGMManager>.Instance.StopBGM(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

                break;

            case "delete":
                OnClickDeleteSaveFileAction(pannelPattern.GetCurrentRowIndex());
                break;
        }
    }

    #region 실제 기능 메서드
    /// <summary>
    /// async void: the confirmation panel is created asynchronously under the root transform and is
    /// set up only if creation returned an object.
    /// </summary>
    private async void OnClickDeleteSaveFileAction(int index)
    {
        var confirmUI = await VelvaBex.RunTime.Instiantiate.CreateAsync<ConfirmUI>("ConfirmPannel", transform.root);
        if (confirmUI != null)
        {
            // The panel receives the slot, which it shows one-based in its title and deletes on
            // "yes"; translationIndex 3 picks its localized text.
            confirmUI.Initialize(
                inputControllable,
                new ConfirmUIData()
                {
                    text = "",
                    confirmEventType = ConfirmEventType.DeleteSaveFile,
                    slot = index,
                    translationIndex = 3
                });
        }
    }
    
    #endregion
}
