/*
 * Video settings panel that maps each item's Key to a command in a SettingRegistry, all working on
 * the shared GameSettingData from GameSettingManager. Initialize builds the registry, writes the
 * current values into every item's text, attaches the items to the panel pattern and pushes itself
 * onto the given input manager's stack; NonFocusInitialize does only the first two steps. Clicks,
 * submits and slider moves run the command for the item's Key, while Changed events from the
 * brightness slider write and apply brightness directly. The frame-limit and VSync commands each
 * change the other's setting and resync that button, so both labels stay consistent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

public class VideoSettingUI : SettingUIBase
{
    public MixedLayoutPannelPattern PannelPattern { get; private set; } = new MixedLayoutPannelPattern();
    /// <summary>
    /// Items in the panel; their Keys select the registry commands, and the VSync and frame-limit
    /// commands look each other up here by Key.
    /// </summary>
    [SerializeField] List<SelectableUI> selectedUis = new List<SelectableUI>();
    
    private SettingRegistry<GameSettingData> _settingRegistry;
    
    private void InitializeSettingRegistry()
    {
        // A new registry is built on every initialization, replacing the earlier commands.
        _settingRegistry = new SettingRegistry<GameSettingData>();
        
        _settingRegistry.Register("brightness",
            new SliderCommand<GameSettingData>(
                getter: data=>data.Brightness,
                setter: (data,val) => data.Brightness =val,
                onChanged: null));
            
        // Each press moves to the next ScreenMode in declaration order, wrapping after the last
        // one, and labels the button from the UITable localization table.
        _settingRegistry.Register("screenMode", 
            new CycleEnumCommand<GameSettingData, ScreenMode>(
                getter: data => data.ScreenMode, 
                setter: (data, val) => data.ScreenMode = val,
                textFormatter: mode => {
                    // Any mode without its own entry falls back to the full-screen label key.
                    var locKey = mode switch {
                        ScreenMode.FullScreen => "Ui_ScreenMode_FullScreen",
                        ScreenMode.Window => "Ui_ScreenMode_Window",
                        ScreenMode.FullScreenWindow => "Ui_ScreenMode_FullScreenWindow",
                        _ => "Ui_ScreenMode_FullScreen"
                    };
                    return LocalizationSettings.StringDatabase.GetLocalizedString("UITable", locKey);
                }
            ));
            
        _settingRegistry.Register("resolution",
            new CustomTextCommand<GameSettingData>(
                executeAction: (ui, data) => {
                    int maxResolutionCount = Singleton<GameManager>.Instance.GameSettingManager.screenResolutionData.resolutions.Length;
                    // Steps forward and wraps: with 3 resolutions, index 0 goes to 1, 1 goes to 2,
                    // and 2 goes back to 0.
                    if (data.ScreenResolutionIndex < maxResolutionCount - 1)
                    {
                        data.ScreenResolutionIndex++;
                    }
                    else
                    {
                        data.ScreenResolutionIndex = 0;
                    }
                    
                    // Only an OutGameButtonUI gets its label replaced with the new resolution's
                    // label.
                    if (ui is OutGameButtonUI outGameButtonUI)
                    {
                        var newRes = Singleton<GameManager>.Instance.GameSettingManager.screenResolutionData.resolutions[data.ScreenResolutionIndex];
                        outGameButtonUI.buttonText.text = newRes.label;
                    }
                },
                textGetter: data => Singleton<GameManager>.Instance.GameSettingManager.screenResolutionData.resolutions[data.ScreenResolutionIndex].label
            ));

        _settingRegistry.Register("frameLimit", 
            new CustomTextCommand<GameSettingData>(
                executeAction: (ui, data) => {
                    // Fixed cycling order; None is not part of it.
                    FrameLimit[] limits = {
                        FrameLimit.UnLimited,
                        FrameLimit.Thirty,
                        FrameLimit.Sixty,
                        FrameLimit.Ninety,
                        FrameLimit.Hundred,
                        FrameLimit.NinetyPlus,
                        FrameLimit.OneFF,
                        FrameLimit.TwoFO
                    };

                    // If the limit is None (as set while VSync is on), IndexOf returns -1, so the
                    // next index is 0 and the cycle restarts at UnLimited.
                    int currentIdx = Array.IndexOf(limits, data.FrameLimit);
                    int nextIdx = (currentIdx + 1) % limits.Length;
                    data.FrameLimit = limits[nextIdx];
                    
                    // 프레임 제한값 실제 적용
                    Application.targetFrameRate = (int)data.FrameLimit;
                    
                    // 수직 동기화(vSync) 끄기
                    if (data.FrameLimit != FrameLimit.None)
                    {
                        // Every value in the cycle differs from None, so advancing the limit turns
                        // VSync off and then refreshes the VSync button so its text matches.
                        data.VSyncOn = false;
                        QualitySettings.vSyncCount = 0;
                        
                        // 동기화되어 꺼졌으므로 VSync UI 상태 갱신
                        var vsyncUI = selectedUis.Find(u => u.Key == "vsync");
                        if (vsyncUI != null)
                        {
                            _settingRegistry.Sync("vsync", vsyncUI, data);
                        }
                    }
                },
                textGetter: data => data.FrameLimit == FrameLimit.UnLimited 
                    ? LocalizationSettings.StringDatabase.GetLocalizedString("UITable", "Ui_FrameLimit_Unlimit")
                    : (data.FrameLimit == FrameLimit.None 
                        ? LocalizationSettings.StringDatabase.GetLocalizedString("UITable", "Ui_None") 
                        : ((int)data.FrameLimit).ToString())
            ));

        // Toggles VSync. Turning it on clears the frame limit to None, turning it off restores a
        // 60 fps cap, and either way the frame-limit button is resynced.
        _settingRegistry.Register("vsync", 
            new ActionCommand<GameSettingData>(
                executeAction: (ui, data) => {
                    bool newState = !data.VSyncOn;
                    data.VSyncOn = newState;
                    
                    if (newState) // VSync 켜짐
                    {
                        data.FrameLimit = FrameLimit.None;
                        // -1 requests the platform's default rate, while a vSyncCount of 1 waits
                        // for every vertical blank.
                        Application.targetFrameRate = -1;
                        QualitySettings.vSyncCount = 1;
                        
                        var frameLimitUI = selectedUis.Find(u => u.Key == "frameLimit");
                        if (frameLimitUI != null)
                        {
                            _settingRegistry.Sync("frameLimit", frameLimitUI, data);
                        }
                    }
                    else // VSync 꺼짐 -> 기본 60fps 복구
                    {
                        data.FrameLimit = FrameLimit.Sixty;
                        Application.targetFrameRate = 60;
                        QualitySettings.vSyncCount = 0;
                        
                        var frameLimitUI = selectedUis.Find(u => u.Key == "frameLimit");
                        if (frameLimitUI != null)
                        {
                            _settingRegistry.Sync("frameLimit", frameLimitUI, data);
                        }
                    }

                    // VSync Localization 상태 변경
                    if (ui is OutGameButtonUI btn && btn.TryGetComponent<LocalizedMultiStateTextUI>(out var vsyncText))
                    {
                        // Text state 0 shows VSync on and 1 shows it off; the sync action uses the
                        // same mapping.
                        vsyncText.SetState(newState ? 0 : 1);
                    }
                },
                syncAction: (ui, data) => {
                    if (ui is OutGameButtonUI btn && btn.TryGetComponent<LocalizedMultiStateTextUI>(out var vsyncText))
                    {
                        vsyncText.SetState(data.VSyncOn ? 0 : 1);
                    }
                }
            ));

        _settingRegistry.Register("default", 
            new ActionCommand<GameSettingData>(
                executeAction: (ui, data) => {
                    // Resets the video values first, then resyncs every item so all labels reflect
                    // the defaults.
                    data.ResetVideoSetting();
                    _settingRegistry.SyncAll(selectedUis, data);
                }
            ));
            
        // Pressing this button changes nothing; its text shows the current resolution label.
        _settingRegistry.Register("rightButton",
            new CustomTextCommand<GameSettingData>(
                executeAction:(ui,data) =>{},
                textGetter: data => Singleton<GameManager>.Instance.GameSettingManager.screenResolutionData.resolutions[data.ScreenResolutionIndex].label
            ));
    }

    /// <summary>
    /// InputManager와의 통합을 위한 초기화 메서드
    /// </summary>
    public void Initialize(IInputControllable controllable)
    {
        // Kept for the base class's TriggerCancel.
        inputControllable = controllable;

        InitializeSettingRegistry();
        // Labels are synced before the items are attached to the panel pattern.
        _settingRegistry.SyncAll(selectedUis, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        
        PannelPattern.AttachViews(this, selectedUis, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        // Places this panel on the input manager's UI stack.
        inputControllable.PushToUiStack(this);
        
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// InputManager와의 통합이 아닌 단독 포커스 없는 초기화 메서드
    /// </summary>
    public void NonFocusInitialize()
    {
        // Syncs labels without attaching to the panel pattern or joining an input stack, so no
        // item gains focus here.
        InitializeSettingRegistry();
        _settingRegistry.SyncAll(selectedUis, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        gameObject.SetActive(true);
    }
    
    public override void TakeFocus()
    {
        PannelPattern.OnFocus();
    }

    public override void ReleaseFocus()
    {
        PannelPattern.OnReleaseFocusNonVisualUpdate();
        // Releases the pattern's focus without a visual update, then clears focus on every item.
        VelvaBex.RunTime.UI.LoseAllFocus(selectedUis);
    }

    public override bool IsFocused()
    {
        return PannelPattern.HasFocus;
    }

    public override void HandleNavigate(Vector2 direction)
    {
        // Each navigation step on a slider runs its registered command immediately, so the value
        // is applied as the handle moves.
        PannelPattern.OnHandleNavigate(direction);
        
        // 슬라이더 조작을 위해 핸들이 움직일 때마다 즉시 적용 로직 호출
        if (PannelPattern.SelectedButton is SelectableSliderUI)
        {
            ExecuteButtonAction(PannelPattern.SelectedButton);
        }
    }

    public override void HandleSubmit()
    {
        PannelPattern.OnHandleSubmit(ExecuteButtonAction);
    }

    public override bool HandleCancel()
    {
        // Clears focus on every item and always returns true.
        VelvaBex.RunTime.UI.LoseAllFocus(selectedUis);
        return true;
    }
    
    /// <summary>
    /// 버튼 클릭 이벤트 처리
    /// </summary>
    public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
    {
        base.OnViewEvented(view, viewEventType);
        
        // Views that are not a SelectableUI are ignored.
        if (!(view is SelectableUI selectable)) return;
        
        // 타입 캐스팅: OutGameButtonUI 또는 SelectableSliderUI로 변환하여 처리
        selectable = view switch
        {
            OutGameButtonUI btn => btn,
            SelectableSliderUI slider => slider,
            _ => selectable
        };
        
        switch (viewEventType)
        {
            // Selecting an item updates the pattern's selection and then gives the panel focus.
            case ViewEventType.Select:
                PannelPattern.HandleSelection(selectable);
                this.TakeFocus();
                break;
            // Clicks go through the registry; Changed events are handled only for the brightness
            // slider.
            case ViewEventType.Click:
                ExecuteButtonAction(selectable);
                break;
            case ViewEventType.Changed:
                OnValueChanged(selectable);
                break;
        }
    }

    /// <summary>
    /// 슬라이더 값 변경 이벤트 처리 (밝기 등)
    /// </summary>
    void OnValueChanged(SelectableUI selectable)
    {
        // Writes the slider's normalized value, not CurrentValue, to Brightness and applies it at
        // once; Changed events from other sliders do nothing here.
        if (selectable is SelectableSliderUI slider && slider.Key == "brightness")
        {
            Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.Brightness = slider.slider.value;
            Singleton<GameManager>.Instance.GameSettingManager.SetBrightness(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.Brightness);
        }
    }
    
   private void ExecuteButtonAction(SelectableUI selectableUI)
{
    // Every command edits the one shared GameSettingData; a Key with no command only logs a
    // warning.
    _settingRegistry.Execute(selectableUI.Key, selectableUI, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
}
    
    void OnDestroy()
    {
        // The singleton or its setting manager may already be gone when this object is destroyed,
        // so the model is removed only if both exist.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameSettingManager != null)
        {
            this.RemoveModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData);
        }
    }
}
