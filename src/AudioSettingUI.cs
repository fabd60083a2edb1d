using System.Collections.Generic; // 리스트 컬렉션 사용
using UnityEngine; // 유니티 엔진 기본 클래스 사용
using System; // 시스템 클래스 사용

// 설정창 전체를 관리하는 메인 UI 클래스
public class AudioSettingUI : SettingUIBase
{
    /// <summary>
    /// Audio settings screen: master, music and effect volume sliders plus a reset button, all
    /// keyed by string.
    /// </summary>
    public SelectableUIPannelPattern PannelPattern { get; private set; } = new SelectableUIPannelPattern(); // 패널 패턴 인스턴스

    [SerializeField]
    private List<SelectableUI> selectableUIs = new List<SelectableUI>(); // UI 버튼 리스트

    private SettingRegistry<GameSettingData> _settingRegistry; // 커맨드 패턴 레지스트리

    /// <summary>
    /// Keys registered here must match the Key values of the buttons in selectableUIs, or Execute
    /// and SyncAll find no command for them.
    /// </summary>
    private void InitializeSettingRegistry() // 레지스트리 초기화 (O(1) 커맨드 매핑)
    {
        _settingRegistry = new SettingRegistry<GameSettingData>(); // 레지스트리 생성

        _settingRegistry.Register("master", new SliderCommand<GameSettingData>( // 마스터 볼륨 명령 등록
            data => data.MasterVolume, // 게터 델리게이트
            (data, val) => data.MasterVolume = val // 세터 델리게이트
        ));

        _settingRegistry.Register("bgm", new SliderCommand<GameSettingData>( // BGM 볼륨 명령 등록
            data => data.MusicVolume, // 게터 델리게이트
            (data, val) => data.MusicVolume = val // 세터 델리게이트
        ));

        _settingRegistry.Register("sfx", new SliderCommand<GameSettingData>( // SFX 볼륨 명령 등록
            data => data.SfxVolume, // 게터 델리게이트
            (data, val) => data.SfxVolume = val // 세터 델리게이트
        ));

        // Reset must resync every control afterwards, otherwise the sliders keep showing the
        // values from before the reset.
        _settingRegistry.Register("default", new ActionCommand<GameSettingData>( // 초기화 버튼 명령 등록
            (ui, data) => // 명령 실행 델리게이트
            {
                data.ResetAudioSetting(); // 오디오 데이터 초기화
                _settingRegistry.SyncAll(selectableUIs, data); // UI 동기화
            }
        ));
    }

    /// <summary>
    /// Full open: builds the registry, shows current values, binds views and pushes this screen
    /// onto the UI stack so it gets input.
    /// </summary>
    public void Initialize(IInputControllable controllable) // 외부에서 초기화 및 입력 제어 주입
    {
        inputControllable = controllable; // 입력 제어기 할당
        InitializeSettingRegistry(); // 레지스트리 초기화
        _settingRegistry.SyncAll(selectableUIs, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 버튼 UI 동기화
        // The registry is synced before views are attached, so the sliders already hold stored
        // values when the pattern starts reading them.
        PannelPattern.AttachViews(this, selectableUIs, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 1); // 모델과 뷰 바인딩
        inputControllable.PushToUiStack(this, null); // UI 스택에 자신 등록
        gameObject.SetActive(true); // UI 활성화
    }

    /// <summary>
    /// Shows the screen with current values but without binding navigation or taking input, so it
    /// can be displayed behind another screen.
    /// </summary>
    public void NonFocusInitialize()
    {
        InitializeSettingRegistry(); // 레지스트리 초기화
        _settingRegistry.SyncAll(selectableUIs, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 버튼 UI 동기화
        gameObject.SetActive(true); // UI 활성화
    }
    public override void TakeFocus() // 포커스 획득 구현
    {
        PannelPattern.OnFocus();
    }
    public override void ReleaseFocus() // 포커스 해제 구현
    {
        PannelPattern.OnReleaseFocusNonVisualUpdate(); // 패널 포커스 해제 (시각적 업데이트 없음)
        // Focus visuals are cleared on every button as well, because releasing the pattern itself
        // updates nothing visually.
        VelvaBex.RunTime.UI.LoseAllFocus(selectableUIs); // 모든 버튼 포커스 상실
    }
    public override bool IsFocused() // 포커스 상태 반환 구현
    {
        return PannelPattern.HasFocus;
    }

    public override void HandleNavigate(Vector2 direction) // 방향 입력 처리
    {
        PannelPattern.OnHandleNavigate(direction); // 패널 탐색 처리

        // Sliders are executed on every navigate so a value changed by left or right input is
        // written to the setting data straight away.
        if (PannelPattern.SelectedButton is SelectableSliderUI) // 슬라이더인 경우
        {
            Execute(PannelPattern.SelectedButton); // 즉시 실행 (값 변경)
        }
    }
    public override void HandleSubmit() // 서브밋 입력 처리
    {
        PannelPattern.OnHandleSubmit(Execute); // 서브밋 처리 및 실행 델리게이트 전달
    }
    public override bool HandleCancel() // 취소 입력 처리
    {
        VelvaBex.RunTime.UI.LoseAllFocus(selectableUIs);
        // Returning true lets the cancel continue to the parent so the screen closes.
        return true; // 상위로 취소 명령 전파
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType) // 뷰 이벤트 처리
    {
        if (view is not SelectableUI selectedButton) // 선택 가능한 UI 아니면 종료
            return; // 조기 리턴

        switch (viewEventType) // 이벤트 타입별 분기
        {
            case ViewEventType.Select: // 터치/마우스 선택
                PannelPattern.HandleSelection(selectedButton); // 버튼 선택 처리
                // A pointer selection also takes focus, so mouse and gamepad input act on the same
                // panel.
                TakeFocus(); // 포커스 강제 얻기
                break;
            case ViewEventType.Click: // 클릭
                Execute(selectedButton); // 액션 실행
                break;
            case ViewEventType.Changed: // 값 변경 (슬라이더)
                OnValueChanged(selectedButton); // 값 변경 처리
                break;
        }
    }

    private void Execute(SelectableUI selectableUI) // 버튼 실행 로직
    {
        _settingRegistry.Execute(selectableUI.Key, selectableUI, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 레지스트리에서 매칭된 명령 실행
    }

    /// <summary>
    /// Keeps the setting data in step with slider drags; keys not listed here are ignored.
    /// </summary>
    private void OnValueChanged(SelectableUI selectableUI) // 값 변경 로직
    {
        if (selectableUI is SelectableSliderUI slider)
        {
            switch (slider.Key)
            {
                case "master":
                    Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MasterVolume = slider.slider.value;
                    break;
                case "bgm":
                    Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.MusicVolume = slider.slider.value;
                    break;
                case "sfx":
                    Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.SfxVolume = slider.slider.value;
                    break;
            }
        }
    }

    private void OnDestroy() // 파괴 시 호출
    {
        // The singleton or its manager may already be gone during shutdown, so the model binding
        // is removed only when both still exist.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameSettingManager != null) // 참조 유효성 확인
        {
            this.RemoveModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 데이터 바인딩 해제
        }
    }
}
