using System.Collections.Generic; // 리스트 컬렉션 사용
using UnityEngine; // 유니티 엔진 기본 클래스 사용
using System; // 시스템 클래스 사용
using UnityEngine.Localization.Settings;
using UnityEngine.InputSystem;

// 게임플레이 설정창 전체를 관리하는 메인 UI 클래스
public class GamePlaySettingUI : SettingUIBase
{
    /// <summary>
    /// Gameplay settings screen: mouse aiming, vibration, stick dead zone, camera shake, story mode
    /// and a reset button.
    /// </summary>
    public SelectableUIPannelPattern PannelPattern { get; private set; } = new SelectableUIPannelPattern(); // 패널 패턴 인스턴스

    [SerializeField]
    private List<SelectableUI> selectButtons = new List<SelectableUI>(); // UI 버튼 리스트

    private SettingRegistry<GameSettingData> _settingRegistry; // 커맨드 패턴 레지스트리
    /// <summary>
    /// Story mode lives in OutGameData rather than GameSettingData, so it needs a registry of its
    /// own.
    /// </summary>
    private SettingRegistry<OutGameData> _outGameSettingRegistry; // OutGameData 전용 레지스트리

    [SerializeField]
    private SelectableUI storyModeButton; // 인스펙터에 연결된 버튼

    [SerializeField]
    private InputActionMap uiInputActionMap;
    [SerializeField]
    private InputActionMap playInputActionMap;

    #region Constants

    private const string AttackDirMouse = "mouseCursorDir"; // 마우스 조준 공격 설정 키
    private const string VibeAmount = "viberate"; // 진동 강도 설정 키
    private const string PadDeadZone = "padDeadZone"; // 패드 데드존 설정 키
    private const string CameraShake = "cameraShake"; // 카메라 흔들림 설정 키
    private const string StoryMode = "storyMode"; // 스토리 모드 설정 키
    private const string Default = "default"; // 초기화 버튼 키

    #endregion

    private void Start()
    {
        // From the menu the story mode option is always hidden and removed from navigation.
        if (Singleton<GameManager>.Instance.PlayMode == PlayMode.MenuMode)
        {
            OffStoryMode();
        }
    }

    private void InitializeSettingRegistry() // 레지스트리 초기화 (O(1) 커맨드 매핑)
    {
        _settingRegistry = new SettingRegistry<GameSettingData>(); // 레지스트리 생성
        _outGameSettingRegistry = new SettingRegistry<OutGameData>(); // OutGameData 레지스트리 생성

        _settingRegistry.Register(AttackDirMouse, new ToggleCommand<GameSettingData>( // 마우스 조준 공격 명령 등록
            data => data.MouseDirAttack, // 게터 델리게이트
            (data, val) => data.MouseDirAttack = val // 세터 델리게이트
        ));

        _settingRegistry.Register(VibeAmount, new SliderCommand<GameSettingData>( // 진동 강도 명령 등록
            data => data.GamepadVibeAmount, // 게터 델리게이트
            (data, val) => data.GamepadVibeAmount = val // 세터 델리게이트
        ));

        _settingRegistry.Register(PadDeadZone, new SliderCommand<GameSettingData>( // 패드 데드존 명령 등록
            data => data.GamePadDeadZoneSensitivity, // 게터 델리게이트
            (data, val) => data.GamePadDeadZoneSensitivity = val // 세터 델리게이트
        ));

        // Cycles through the camera shake values, turning each into display text.
        _settingRegistry.Register(CameraShake, new CycleEnumCommand<GameSettingData, CameraShakeSetting>( // 카메라 흔들림 명령 등록 (enum 순환 명령, 문자열 변환자 필요)
            data => data.CameraShakeSetting, // 게터 델리게이트
            (data, val) => data.CameraShakeSetting = val, // 세터 델리게이트
            value => // 문자열 변환자
            {
                string localizedText;
                switch (value) // 열거형 값에 따른 텍스트 매핑
                {
                    case CameraShakeSetting.Off:
                        // Only the Off value is looked up in the localization table; the
                        // percentage labels are shown as fixed text.
                        localizedText = LocalizationSettings.StringDatabase.GetLocalizedString("UITable", "UI_MainMenu_CameraShake");
                        break;
                    case CameraShakeSetting.Half:
                        localizedText = "50%";
                        break;
                    case CameraShakeSetting.Full:
                        localizedText = "100%";
                        break;
                    default:
                        localizedText = "끄기";
                        break;
                }

                return localizedText;
            }
        ));

        // Story mode is offered only while paused and only when it is still off; once on, the
        // option is hidden so it cannot be turned back.
        if (Singleton<GameManager>.Instance.PlayMode == PlayMode.PauseMode)
        {
            if (Singleton<GameManager>.Instance.DataManager.OutGameData.IsStoryMode == false)
            {
                // Shown before the command is registered so the button is in the list when SyncAll
                // runs.
                OnStoryModeButton();

                _outGameSettingRegistry.Register(StoryMode, new ToggleCommand<OutGameData>( // 스토리 모드 명령 등록
                    data => data.IsStoryMode, // 게터 델리게이트
                    (data, val) => data.IsStoryMode = val // 세터 델리게이트
                ));
            }
            else
            {
                OffStoryMode();
            }
        }

        _settingRegistry.Register(Default, new ActionCommand<GameSettingData>( // 초기화 버튼 명령 등록
            (ui, data) => // 명령 실행 델리게이트
            {
                data.ResetGamePlaySetting(); // 게임플레이 데이터 초기화
                _settingRegistry.SyncAll(selectButtons, data); // UI 동기화
            }
        ));
    }

    public void Initialize(IInputControllable controllable) // 외부에서 초기화 및 입력 제어 주입
    {
        inputControllable = controllable; // 입력 제어기 할당
        InitializeSettingRegistry(); // 레지스트리 초기화
        // Views are bound before syncing here, the reverse of the audio screen.
        PannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 1); // 모델과 뷰 바인딩
        _settingRegistry.SyncAll(selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 버튼 UI 동기화
        _outGameSettingRegistry.SyncAll(selectButtons, Singleton<GameManager>.Instance.DataManager.OutGameData); // 스토리모드 동기화
        inputControllable.PushToUiStack(this, null); // UI 스택에 자신 등록
        gameObject.SetActive(true); // UI 활성화
    }
    public void NonFocusInitialize()
    {
        InitializeSettingRegistry(); // 레지스트리 초기화
        _settingRegistry.SyncAll(selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 버튼 UI 동기화
        _outGameSettingRegistry.SyncAll(selectButtons, Singleton<GameManager>.Instance.DataManager.OutGameData); // 스토리모드 동기화
        gameObject.SetActive(true); // UI 활성화
    }

    public override void TakeFocus() // 포커스 획득 구현
    {
        PannelPattern.OnFocus(); // 버튼 패널 포커스
    }
    public override void ReleaseFocus() // 포커스 해제 구현
    {
        // The dead zone for the horizontal and vertical axes is applied on losing focus as well,
        // so changes are never left only in the data.
        ApplyCurrentDeadzoneSetting(); // 포커스 해제 시 데드존 설정 최종 적용

        PannelPattern.OnReleaseFocusNonVisualUpdate(); // 패널 포커스 해제 (시각적 업데이트 없음)
        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons); // 모든 버튼 포커스 상실
    }

    public override bool IsFocused() // 포커스 상태 반환 구현
    {
        return PannelPattern.HasFocus;
    }

    public override void HandleNavigate(Vector2 direction) // 방향 입력 처리
    {
        PannelPattern.OnHandleNavigate(direction); // 패널 탐색 처리

        if (PannelPattern.SelectedButton is SelectableSliderUI) // 슬라이더인 경우
        {
            ExecuteButtonAction(PannelPattern.SelectedButton); // 즉시 실행 (값 변경)
        }
    }
    public override void HandleSubmit() // 서브밋 입력 처리
    {
        PannelPattern.OnHandleSubmit(ExecuteButtonAction); // 서브밋 처리 및 실행 델리게이트 전달
    }
    public override bool HandleCancel() // 취소 입력 처리
    {
        // 현재 데드존 설정값 재할당
        Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamePadDeadZoneSensitivity =
            Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamePadDeadZoneSensitivity;

        // 좌측 스틱 데드존 적용
        var inputManager = Singleton<GameManager>.Instance.InputManager;
        var asset = inputManager.InputActionAsset;
        // The stored value is a sensitivity, so the dead zone is its complement: 0.8 sensitivity
        // gives a 0.2 minimum dead zone.
        float deadZoneOffset = 1f - Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamePadDeadZoneSensitivity;
        int leftstickIdx = inputManager.GetBindingIndex("GP_LeftStick");
        ApplyAxisDeadzone(asset.FindAction("GP_LeftStick"), leftstickIdx, deadZoneOffset);

        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons);
        return true; // 상위로 취소 명령 전파
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType) // 뷰 이벤트 처리
    {
        base.OnViewEvented(view, viewEventType);

        if (view is not SelectableUI selectButton) // 선택 가능한 UI 아니면 종료
            return; // 조기 리턴

        switch (viewEventType) // 이벤트 타입별 분기
        {
            case ViewEventType.Select: // 터치/마우스 선택
                PannelPattern.HandleSelection(selectButton); // 버튼 선택 처리
                break;
            case ViewEventType.Click: // 클릭
                PannelPattern.HandleSelection(selectButton); // 버튼 선택 처리
                ExecuteButtonAction(selectButton); // 액션 실행
                break;
            case ViewEventType.Changed: // 값 변경 (슬라이더)
                OnValueChanged(selectButton); // 값 변경 처리
                // Runs on every slider change, not just the dead zone slider, so the override
                // stays current while dragging.
                ApplyCurrentDeadzoneSetting(); // 실시간 데드존 적용
                break;
        }
    }

    private void OnValueChanged(SelectableUI selectButton) // 값 변경 로직
    {
        if (selectButton is SelectableSliderUI slider)
        {
            switch (slider.Key)
            {
                case VibeAmount:
                    Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamepadVibeAmount = slider.slider.value; // 진동 데이터 변경
                    break;
                case PadDeadZone:
                    // Values at or below 0.01 are ignored, keeping the dead zone below 0.99 so the
                    // stick never goes fully unresponsive.
                    if (slider.slider.value > 0.01f)
                    {
                        Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamePadDeadZoneSensitivity = slider.slider.value; // 패드 데드존 데이터 변경
                    }
                    break;
            }
        }
    }

    private static void ApplyAxisDeadzone(InputAction action, int bindingIndex, float minDeadzone)
    {
        // A missing action or an index of -1 from the lookup leaves the binding untouched.
        if (action == null || bindingIndex == -1)
            return;

        // The override replaces the binding's processors with only this dead zone, so other
        // processors on that binding stop applying.
        action.ApplyBindingOverride(bindingIndex, new InputBinding
        {
            overrideProcessors = $"axisDeadzone(min={minDeadzone.ToString(System.Globalization.CultureInfo.InvariantCulture)})"
        });
    }

    public static void ApplyCurrentDeadzoneSetting()
    {
        float sensitivity = Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamePadDeadZoneSensitivity;
        float deadZoneOffset = 1f - sensitivity;

        var inputManager = Singleton<GameManager>.Instance.InputManager;
        var asset = inputManager.InputActionAsset;

        int hIdx = inputManager.GetBindingIndex("GP_Horizontal");
        ApplyAxisDeadzone(asset.FindAction("GP_Horizontal"), hIdx, deadZoneOffset);

        int vIdx = inputManager.GetBindingIndex("GP_Vertical");
        ApplyAxisDeadzone(asset.FindAction("GP_Vertical"), vIdx, deadZoneOffset);
    }

    public override void OnModelEvented<T>(T model, ModelEventType modelEventType) // 모델 이벤트 처리
    {
        base.OnModelEvented(model, modelEventType); // 부모 로직 호출
        if (modelEventType == ModelEventType.SettingChanged) // 설정 변경 시
        {
            _settingRegistry.SyncAll(selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 버튼 들 UI 동기화
        }
    }

    private void ExecuteButtonAction(SelectableUI button) // 버튼 액션 처리
    {
        // Story mode is never toggled directly; it asks for confirmation first and skips the
        // registry.
        if (button.Key == StoryMode) // 스토리 모드 버튼 예외 처리
        {
            CheckStoryMode(); // 스토리 모드 확인 UI
            return; // 조기 리턴
        }

        _settingRegistry.Execute(button.Key, button, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 레지스트리에서 매칭된 명령 실행
    }

    private async void CheckStoryMode()
    {
        var view = await VelvaBex.RunTime.Instiantiate.CreateAsync<ConfirmUI>( // 비동기로 확인 UI 생성
            "ConfirmPannel", // 확인 UI 경로
            transform.parent.parent); // 부모 트랜스폼 설정

        view.Initialize(inputControllable, new ConfirmUIData()
        {
            text = "스토리 모드는 스토리에 집중하고 싶은 유저에게 추천합니다.\n플레이어 체력이 증가해 전투 난이도가 낮아집니다.", // 확인 텍스트
            confirmEventType = ConfirmEventType.ChangeStoryMode, // 확인 이벤트 타입 (스토리모드 변경)
            onConfirm = () => // 확인 시 콜백
            {
                // After confirming, the option is hidden and removed from navigation so it cannot
                // be chosen again.
                OffStoryMode(); // 스토리모드 버튼 비활성화
            },
            translationIndex = 1
        }); // 뷰 초기화
    }

    private void OffStoryMode()
    {
        // Visibility is decided by the button's parent object, so the whole row is hidden and the
        // early return stops repeat removals.
        if (storyModeButton.transform.parent.gameObject.activeSelf == false) return;

        storyModeButton.transform.parent.gameObject.SetActive(false);
        if (selectButtons.Contains(storyModeButton))
        {
            selectButtons.Remove(storyModeButton);
        }
    }
    private void OnStoryModeButton()
    {
        if (storyModeButton.transform.parent.gameObject.activeSelf) return;

        storyModeButton.transform.parent.gameObject.SetActive(true);
        if (!selectButtons.Contains(storyModeButton))
        {
            // Inserted just before the last item, which keeps the reset button at the end of the
            // list; assumes the list is not empty.
            selectButtons.Insert(selectButtons.Count - 1, storyModeButton);
        }
    }

    private void OnDestroy() // 파괴 시 호출
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameSettingManager != null) // 참조 유효성 확인
        {
            this.RemoveModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 데이터 바인딩 해제
        }
    }
}
