/*
 * Drives a horizontal row of skill buttons for picking a skill and opening PlayerSkillInfoUI for
 * it. OnModelEvented rebuilds the row from playerSkillUIProfile.SkillInfos and fills two
 * collections: enalbeButtons, the visible buttons that focus indexes into, and
 * selectButtonDictionary, which maps each button to its skill. Choosing a button by submit, by
 * click, or by navigating while the info panel is focused passes its skill to
 * playerSkillInfoUI.UpdateSelection. If that panel is not focused yet, it is pushed onto
 * pauseInputManager's UI stack with this list linked. Init registers the button views and the
 * GameSettingData model.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSkillSelectUI : MonoPresenter, IInputControllableUI
{
    [SerializeField] private PlayerSkillInfoUI playerSkillInfoUI;
    [SerializeField] private PlayerSkillUIProfile playerSkillUIProfile;
    
    [SerializeField] private List<EquipButtonUI> selectButtons = new List<EquipButtonUI>();
    [SerializeField] private PauseInputManager pauseInputManager;
    
    private List<EquipButtonUI> enalbeButtons = new List<EquipButtonUI>();
    private Dictionary<EquipButtonUI, PlayerSkillType> selectButtonDictionary = new Dictionary<EquipButtonUI, PlayerSkillType>();
    
    private EquipButtonUI selectedButton;
    
    private int _currentFocusedIndex = -1;
    
    private bool _hasFocus = false;
    public IInputControllableUI LinkedUI { get; set; }
    
    public void Init()
    {
        foreach (var item in selectButtons)
        {
            AddView(item);
        }

        AddModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
    }
    
    public void TakeFocus()
    {
        _hasFocus = true;
        this.gameObject.SetActive(true);
        
        // A previous index is kept when focus returns; only the unset value -1 moves to the first
        // button.
        if (_currentFocusedIndex < 0 && enalbeButtons.Count > 0)
        {
            _currentFocusedIndex = 0;
        }
        UpdateFocusVisuals();
        
        // The buttons are rebuilt on every focus, so their equip states match OutGameData even if
        // skills changed while the list was hidden.
        OnModelEvented(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, ModelEventType.Init);
    }
    
    public void ReleaseFocus()
    {
        _hasFocus = false;
        this.gameObject.SetActive(false);
        UpdateFocusVisuals();
    }
    
    public bool IsFocused()
    {
        return _hasFocus;
    }
    
    public void HandleNavigate(Vector2 direction)
    {
        if (enalbeButtons.Count == 0) return;
            
        int oldIndex = _currentFocusedIndex;
            
        // Left and right wrap. With three buttons, right from 2 gives 0 and left from 0 gives 2.
        // From the unset -1, right gives 0 and left gives 2.
        if (direction.x > 0.5f) // Right
        {
            _currentFocusedIndex++;
            if (_currentFocusedIndex >= enalbeButtons.Count)
             {
                 _currentFocusedIndex = 0;
             }
        }
        else if (direction.x < -0.5f) // Left
        {
            _currentFocusedIndex--;
            if (_currentFocusedIndex < 0) 
            {
                _currentFocusedIndex = enalbeButtons.Count - 1;
            }
        }
            
        if (oldIndex != _currentFocusedIndex)
        {
            UpdateFocusVisuals();
            
            // While the info panel already has focus, moving here also swaps the skill it shows,
            // without pushing the panel again.
            if (playerSkillInfoUI.IsFocused())
            {
                EquipButtonUI nextButton = enalbeButtons[_currentFocusedIndex];
                HandleSelection(nextButton);
            }
        }
    }

    public void HandleSubmit()
    {
        if (!_hasFocus) return;
        
        if (_currentFocusedIndex >= 0 && _currentFocusedIndex < enalbeButtons.Count)
        {
            HandleSelection(enalbeButtons[_currentFocusedIndex]);
        }
    }


    public bool HandleCancel()
    {
        // Cancel here clears the whole UI stack rather than stepping back one level, and always
        // reports the input as handled.
        pauseInputManager.ClearUiStack();
        return true;
    }
    
    

    #region UI VFX
    private void UpdateFocusVisuals()
    {
        for (int i = 0; i < enalbeButtons.Count; i++)
        {
            var button = enalbeButtons[i];
            if (i == _currentFocusedIndex)
            {
                button.GainFocus();
            }
            else
            {
                button.LoseFocus();
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Shows the button's skill in the info panel, which then takes input with this list linked,
    /// so left and right keep moving between skills.
    /// </summary>
    private void HandleSelection(EquipButtonUI button)
    {
        if (!selectButtonDictionary.TryGetValue(button, out var skillType)) return;

        selectedButton = button;
        playerSkillInfoUI.UpdateSelection(button, playerSkillUIProfile, skillType);

        // Pushing only while the panel is unfocused keeps the same panel from being stacked twice
        // when a second skill is chosen.
        if (!playerSkillInfoUI.IsFocused())
        {
            pauseInputManager.PushToUiStack(playerSkillInfoUI, this);
        }
    }

    /// <summary>
    /// Buttons stand for the profile's skills in order; buttons beyond them are hidden. Each shows
    /// its skill's name and whether OutGameData has it equipped.
    /// </summary>
    public override void OnModelEvented<T>(T model, ModelEventType modelEventType)
    {
        // Reacts to any model's Init or SkillSwitched event, without checking the model type or
        // calling the base handler.
        if (modelEventType != ModelEventType.Init && modelEventType != ModelEventType.SkillSwitched) return;

        var playerSkills = Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerSkills;
        enalbeButtons.Clear();
        // Both collections are cleared so buttons from an earlier build don't keep stale skills; a
        // reused button gets its new mapping below.
        selectButtonDictionary.Clear();

        int index = 0;
        foreach (var pair in playerSkillUIProfile.SkillInfos)
        {
            if (index >= selectButtons.Count) break;

            var button = selectButtons[index++];
            button.gameObject.SetActive(true);
            button.buttonText.text = pair.Value.SkillName;
            // A skill missing from PlayerSkills shows as not equipped.
            button.SetEquipState(playerSkills.TryGetValue(pair.Key, out bool isEquipped) && isEquipped);
            selectButtonDictionary[button] = pair.Key;
            enalbeButtons.Add(button);
        }

        for (; index < selectButtons.Count; index++)
        {
            selectButtons[index].gameObject.SetActive(false);
        }
    }
    
    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);
        if (view is EquipButtonUI equipButtonUI)
        {
            // Every event on a button first moves focus to that button's place in enalbeButtons,
            // or to -1 if it is not there, so Select and Deselect redraw with that index.
            _currentFocusedIndex = enalbeButtons.IndexOf(equipButtonUI);
            switch (viewEventType)
            {
                case ViewEventType.Drag:
                    break;
                case ViewEventType.Drop:
                    break;
                case ViewEventType.Select:
                    UpdateFocusVisuals();
                    break;
                case ViewEventType.Deselect:
                    UpdateFocusVisuals();
                    break;
                case ViewEventType.Click:
                    HandleSelection(equipButtonUI);
                    break;
            }
        }
    }
}
