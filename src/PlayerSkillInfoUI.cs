/*
 * Drives a skill detail panel holding an equip button and a tutorial button. It takes navigation
 * input through IInputControllableUI and pointer input through OnViewEvented. The panel stays
 * transparent until TakeFocus fades it in. UpdateSelection fills in the chosen skill's text,
 * decides whether equip is offered and moves the panel under that skill's button. Focus is one
 * index into _buttons, moved by vertical navigation, hover and clicks and drawn by
 * UpdateFocusVisuals. Submitting or clicking the visible equip button equips SelectedSkill in
 * OutGameData.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PlayerSkillInfoUI : MonoPresenter, IInputControllableUI
{
    [SerializeField] private TextMeshProUGUI skillTitleText;
    [SerializeField] private TextMeshProUGUI skillInfoText;
    [SerializeField] private SelectableButtonUI equipButton;
    [SerializeField] private SelectableButtonUI tutorialButton;
    [SerializeField] private PauseInputManager pauseInputManager;
    
    public IInputControllableUI LinkedUI { get; set; }
    public TextMeshProUGUI SkillTitleText => skillTitleText;
    public TextMeshProUGUI SkillInfoText => skillInfoText;
    public RectTransform RectTransform { get; private set; }
    public CanvasGroup CanvasGroup { get; private set; }
    
    public PlayerSkillType SelectedSkill { get; set; }
    
    // 행동 상태
    private bool _hasFocus = false;
    private int _currentFocusedIndex = -1;
    private SelectableButtonUI[] _buttons;
    
    // 구현체
    private IInputControllableUI inputControllableUIImplementation;

    private void Awake()
    {
        // 행위 구현체 캐싱
        RectTransform = GetComponent<RectTransform>();
        CanvasGroup = GetComponent<CanvasGroup>();

        AddView(equipButton);
        AddView(tutorialButton);
        
        // The order is fixed: index 0 is the equip button and index 1 is the tutorial button, and
        // the focus indices set in TakeFocus and HandleSelection rely on it.
        _buttons = new[] { equipButton, tutorialButton };
        // The panel starts fully transparent; only TakeFocus fades it to full opacity.
        CanvasGroup.alpha = 0f;
    }
    
    public void TakeFocus()
    {
        CanvasGroup.DOFade(1f, 0.2f);
        _hasFocus = true;
        _currentFocusedIndex = 0;
        // Equip is hidden when the selected skill is already equipped, so focus then starts on the
        // tutorial button.
        if (!_buttons[_currentFocusedIndex].gameObject.activeInHierarchy)
        {
            _currentFocusedIndex = 1;
        }
        
        UpdateFocusVisuals();
    }
    
    public void ReleaseFocus()
    {
        _hasFocus = false;
        // Clearing _hasFocus first makes UpdateFocusVisuals call LoseFocus on every button.
        UpdateFocusVisuals();
        CanvasGroup.DOFade(0f, 0.2f);
    }
    
    public bool IsFocused()
    {
        return _hasFocus;
    }
    
    /// <summary>
    /// A scratch list reused by HandleNavigate and cleared on each call; it holds the _buttons
    /// indices of buttons active in the hierarchy.
    /// </summary>
    private System.Collections.Generic.List<int> activeIndices = new System.Collections.Generic.List<int>();

    public void HandleNavigate(Vector2 direction)
    {
        if (!_hasFocus) return;
        
        // Only vertical input moves focus here; a push whose y is under 0.5 in size is ignored.
        if (Mathf.Abs(direction.y) < 0.5f)
        {
            return;
        }
        
        // 활성화된 버튼들의 인덱스만 수집
        activeIndices.Clear();
        for (int i = 0; i < _buttons.Length; i++)
        {
            if (_buttons[i] != null && _buttons[i].gameObject.activeInHierarchy)
            {
                activeIndices.Add(i);
            }
        }
        
        if (activeIndices.Count == 0) return;

        int currentIndexInActiveList = activeIndices.IndexOf(_currentFocusedIndex);
        
        // 현재 포커스가 비활성화된 아이템 위에 있는 경우 첫 번째 활성 아이템으로 리셋
        if (currentIndexInActiveList == -1)
        {
             currentIndexInActiveList = 0;
        }

        if (direction.y < -0.5f) // Down
        {
            // Down wraps. With both buttons active and focus on tutorial, down goes back to index
            // 0. With only tutorial active, focus stays on 1.
            if (currentIndexInActiveList >= activeIndices.Count - 1)
            {
                _currentFocusedIndex = activeIndices[0];
            }
            else
            {
                _currentFocusedIndex = activeIndices[currentIndexInActiveList + 1];
            }
        }
        else if (direction.y > 0.5f) // Up
        {
            // Up wraps the other way, from the first active button to the last one.
            if (currentIndexInActiveList <= 0)
            {
                _currentFocusedIndex = activeIndices[activeIndices.Count - 1];
            }
            else
            {
                _currentFocusedIndex = activeIndices[currentIndexInActiveList - 1];
            }
        }
        
        UpdateFocusVisuals();
    }
    
    /// <summary>
    /// Moves the panel under the chosen skill's button and shows that skill; the equip button is
    /// offered only while the skill is not equipped.
    /// </summary>
    public void UpdateSelection(SelectableButtonUI newParentButton, PlayerSkillUIProfile playerSkillUIProfile, PlayerSkillType newSkillType)
    {
        SelectedSkill = newSkillType;
        SetSkillInfo(newSkillType, playerSkillUIProfile);

        var playerSkills = Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerSkills;
        // A skill missing from PlayerSkills counts as not equipped, so its equip button is shown.
        equipButton.gameObject.SetActive(!(playerSkills.TryGetValue(newSkillType, out bool isEquipped) && isEquipped));

        Vector3 position = RectTransform.position;
        // Only the world x comes from the button; the panel keeps its own y and z.
        RectTransform.position = new Vector3(newParentButton.transform.position.x, position.y, position.z);
    }

    public void HandleSubmit()
    {
        // Rejects submits before TakeFocus, while _currentFocusedIndex is still -1.
        if (!_hasFocus || _currentFocusedIndex < 0 || _currentFocusedIndex >= _buttons.Length) return;
        HandleSelection(_buttons[_currentFocusedIndex]);
    }
    
    public bool HandleCancel()
    {
        if (!_hasFocus) return false;
        
        // Cancel returns to the previous UI on the pause stack instead of closing everything: the
        // stack's owner pops this one.
        return true;
    }
    
    #region UI VFX
    
    private void UpdateFocusVisuals()
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            var button = _buttons[i];
            if (button == null) continue;

            // A button is highlighted only while the panel has focus and the button sits at the
            // focused index; every other button gets LoseFocus.
            if (_hasFocus && i == _currentFocusedIndex)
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

    private void HandleSelection(SelectableButtonUI button)
    {
        // The activeInHierarchy check keeps a hidden equip button, meaning the skill is already
        // equipped, from equipping again through a submit or click.
        if (button == equipButton && equipButton.gameObject.activeInHierarchy)
        {
            
            Singleton<GameManager>.Instance.DataManager.OutGameData.EquipSkill(SelectedSkill);

            equipButton.gameObject.SetActive(false);
                
            // After equipping, focus moves to index 1, the tutorial button, because equip is now
            // hidden.
            _currentFocusedIndex = 1;
            UpdateFocusVisuals();
        }
        else if (button == tutorialButton)
        {
            Debug.Log("Tutorial button clicked");
        }
    }

    public void SetSkillInfo(PlayerSkillType skillType, PlayerSkillUIProfile profile)
    {
        // A skill missing from the profile leaves the previous text.
        if (!profile.SkillInfos.TryGetValue(skillType, out var info)) return;

        skillTitleText.text = info.SkillName;
        skillInfoText.text = info.SkillDescription;
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);
        if (view is SelectableButtonUI button)
        {
            if (viewEventType == ViewEventType.Click)
            {
                 // A click sets focus to the clicked button even when the panel lacks focus, then
                 // runs the same selection path as a submit.
                 for (int i = 0; i < _buttons.Length; i++)
                {
                    if (_buttons[i] == button)
                    {
                        _currentFocusedIndex = i;
                        break;
                    }
                }
                
                HandleSelection(button);
            }
            else if (viewEventType == ViewEventType.Hover)
            {
                // Hover moves focus only while the panel has focus, and redraws only when the
                // index actually changes.
                if (!_hasFocus) return;

                 int buttonIndex = -1;
                for (int i = 0; i < _buttons.Length; i++)
                {
                    if (_buttons[i] == button)
                    {
                        buttonIndex = i;
                        break;
                    }
                }

                if (buttonIndex != -1 && _currentFocusedIndex != buttonIndex)
                {
                    _currentFocusedIndex = buttonIndex;
                    UpdateFocusVisuals();
                }
            }
        }
    }
}
