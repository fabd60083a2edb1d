/*
 * Drives the in-game pause menu through a stack of input-controllable UIs inherited from
 * UIInputManager. Open runs only when play is in GameMode and no scene is loading; it makes sure
 * an EventSystem and its input module are active, and on an empty stack hands control to the pause
 * UI and pauses all sound effects. The first push made while not paused remembers the current play
 * mode, switches to PauseMode and raises OnPauseStateChanged(true). Popping the last UI disables
 * input and calls Close, which restores that mode, hides the panels, resumes sound and raises the
 * event with false. Tab moves between the pause list and the skill select.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

/// <summary>
/// 게임 내 UI 입력을 관리하는 중앙 매니저
/// 여러 UI 패널을 스택으로 관리하며, 최상위 UI에 입력을 전달합니다
/// </summary>
public class PauseInputManager : UIInputManager
{
    [Header("UI Panels")]
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private GameObject skillSelectPanel;
    
    [Header("UI Components to Control")]
    [SerializeField] private PlayerSkillSelectUI playerSkillSelectUI;
    [SerializeField] private PauseUI pauseUI;

    private bool isOpen = false;
    private bool isInitialized = false;
    /// <summary>
    /// Realtime deadline, set 0.2 s after pausing, before which Cancel is ignored.
    /// </summary>
    private float enableBuffer = 0f;
    /// <summary>
    /// Play mode in effect before the pause, written by the first push and restored by Close.
    /// </summary>
    PlayMode beforePlayMode;
    public event Action<bool> OnPauseStateChanged;

    public void InitializeManager()
    {
        // Runs once; later calls leave the panels as they are.
        if (isInitialized)  return;
        
        pausePanel.SetActive(false);
        skillSelectPanel.SetActive(false);
        
        isInitialized = true;
        isOpen =false;
    }
    
    public void Open()
    {
        // A second Open while already open does nothing, so sound effects are not paused twice.
        if (isOpen) return;
        if (Singleton<GameManager>.Instance.PlayMode != PlayMode.GameMode || Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene) return;
        
        ValidateEventSystem();
        
        isOpen = true;
        if (uiStack.Count == 0)
        {
            pauseUI.Initialize(this);
            Singleton<FmodSfxPool>.Instance.PauseAllSfx();
        }
    }

    private void ValidateEventSystem()
    {
        var currentEventSystem = EventSystem.current;
        if (currentEventSystem == null)
        {
            currentEventSystem = FindObjectOfType<EventSystem>();
            if (currentEventSystem != null)
            {
                EventSystem.current = currentEventSystem;
            }
            else
            {
                return;
            }
        }
        
        if (!currentEventSystem.enabled)
        {
            currentEventSystem.enabled = true;
        }
        
        var inputModule = currentEventSystem.GetComponent<InputSystemUIInputModule>();
        if (inputModule == null)
        {
            inputModule = FindObjectOfType<InputSystemUIInputModule>();
        }
        
        if (inputModule != null && !inputModule.enabled)
        {
            inputModule.enabled = true;
        }
    }
    
    public void Close()
    {
        Singleton<GameManager>.Instance.PlayModeSetting(beforePlayMode);
        
        isOpen = false;
        ClearUiStack();
        CloseAllPanelsAndResume();
        Singleton<FmodSfxPool>.Instance.ResumeAllSfx();
        
        OnPauseStateChanged?.Invoke(false);
    }

    public override void PushToUiStack(IInputControllableUI ui, IInputControllableUI linkedUI = null)
    {
        if (Singleton<GameManager>.Instance.PlayMode != PlayMode.PauseMode)
        {
            // Realtime is used so this window does not depend on Time.timeScale; pausing at 12.0 s
            // ignores Cancel until 12.2 s.
            enableBuffer = Time.realtimeSinceStartup + 0.2f;
            EnableInput();
            
            beforePlayMode = Singleton<GameManager>.Instance.PlayMode;
            Singleton<GameManager>.Instance.PlayModeSetting(PlayMode.PauseMode);
            
            OnPauseStateChanged?.Invoke(true);
        }
        
        base.PushToUiStack(ui, linkedUI);
    }
    
    public override void PopFromUiStack()
    {
        base.PopFromUiStack();

        // Only emptying the stack ends the pause.
        if (uiStack.Count == 0)
        {
            DisableInput();
            Close();
        }
    }

    public override void OnCancel()
    {
        if (enableBuffer > Time.realtimeSinceStartup) return;
        if (Singleton<GameManager>.Instance.PlayMode != PlayMode.GameMode &&
            Singleton<GameManager>.Instance.PlayMode != PlayMode.PauseMode)
            return;
        base.OnCancel();
    }

    public override void OnTab()
    {
        ToggleSkillPanel();
    }

    /// <summary>
    /// Tab opens the skill select from the pause menu's own list and, pressed again in the skill
    /// select, goes back to that list.
    /// </summary>
    private void ToggleSkillPanel()
    {
        if (!isOpen || uiStack.Count == 0) return;

        // The skill select opens only when the pause UI itself is on top, not from a deeper panel.
        if (uiStack.Peek() == (IInputControllableUI)pauseUI)
        {
            skillSelectPanel.SetActive(true);
            playerSkillSelectUI.Init();
            PushToUiStack(playerSkillSelectUI);
        }
        else if (uiStack.Contains(playerSkillSelectUI))
        {
            // Pops everything above the pause UI, including the skill select and anything opened
            // from it.
            while (uiStack.Peek() != (IInputControllableUI)pauseUI)
            {
                PopFromUiStack();
            }
            skillSelectPanel.SetActive(false);
        }
    }
    
    /// <summary>
    /// 모든 패널을 닫고 게임 재개
    /// </summary>
    private void CloseAllPanelsAndResume()
    {
        pausePanel.SetActive(false);
        skillSelectPanel.SetActive(false);
    }
}
