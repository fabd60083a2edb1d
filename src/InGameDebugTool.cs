/*
 * Builds and runs an on-screen UI Toolkit debug panel that a backquote press shows or hides over
 * the game. On Start it pushes the flags held by the PlayModeTestTool reference into the player's
 * runtime data and the GameManager's out-game data. Each panel control then writes its new value
 * to both the PlayModeTestTool and the live game objects, so the two stay in step. OnEnable builds
 * the element tree into the UIDocument root. Update keeps that document on top, keeps its picking
 * modes set while the panel is visible, and polls the toggle key. Opening the panel enables the
 * input asset's "UI" action map, and closing it disables that map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.InputSystem; // 새로운 Input System 사용을 위해 추가
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class InGameDebugTool : Singleton<InGameDebugTool>
{
    /// <summary>
    /// Fallback key for the legacy Input Manager check in Update. The Input System path always
    /// checks the backquote key, whatever this value is.
    /// </summary>
    [Header("Settings")]
    [SerializeField]
    private KeyCode toggleKey = KeyCode.BackQuote; // '~' 키

    /// <summary>
    /// Tracks the language list's visibility after each ToggleLocaleList call. It starts true even
    /// though the list starts hidden, so the first press (which shows the list) leaves it true and
    /// the second press sets it false.
    /// </summary>
    public bool IsLocalizationEnabled { get; private set; } = true;
    /// <summary>
    /// Holds the debug flags (invincibility, unlocks, story mode, infinite stamina) that Start
    /// applies and the panel's controls update. It must be assigned in the Inspector, because Start
    /// and BuildUI read it without a null check.
    /// </summary>
    [SerializeField]private PlayModeTestTool playModeTestTool; // PlayModeTestTool 참조 추가
    [SerializeField][Tooltip("한글 출력을 위해 한글을 지원하는 폰트 에셋을 지정해주세요.")]private Font textFont;

    /// <summary>
    /// Each name here becomes one button in the scene list that calls GoToScene with that name. A
    /// null or empty list shows a yellow notice instead.
    /// </summary>
    [Header("Scene Management")]
    [Tooltip("Build에 포함된 씬 목록입니다. Inspector에서 스크립트 헤더를 우클릭하여 'Update Build Scene List'를 실행하세요.")]
    [SerializeField]
    private List<string> buildSceneNames = new List<string>();

    [SerializeField]
    private UIDocument uiDocument; // UIDocument 참조
    /// <summary>
    /// Root of the UIDocument. Its visibility style is the one flag that says whether the panel is
    /// open; Update and ToggleDebugUI both read it.
    /// </summary>
    private VisualElement rootElement;
    private VisualElement container;
    private Button godModeButton;
    private VisualElement refillSubMenu;
    private VisualElement statusUnlockSubMenu;
    private ScrollView sceneListScrollView;
    private VisualElement localeContainer;

    /// <summary>
    /// Maps each available locale to its button so ChangeLocale can recolor every button when the
    /// selection changes. BuildUI refills it on each build.
    /// </summary>
    private Dictionary<Locale, Button> localeButtons = new Dictionary<Locale, Button>();

    // 디버그용 버튼 색상
    private readonly Color defaultButtonColor = new Color(0.25f, 0.25f, 0.25f);


    /// <summary>
    /// Applies the PlayModeTestTool flags once at startup. The player flags are written only when
    /// GameManager has a player state machine, but the story-mode flag is written to the out-game
    /// data in every case.
    /// </summary>
    private void Start()
    {
 
         PlayerStateMachine _playerStateMachine = GameManager.Instance.PlayerStateMachine;
        if(_playerStateMachine)
        {
            _playerStateMachine.Entity.IsInvincible = playModeTestTool.IsPlayerInvincible;
        }
        if(_playerStateMachine)
        {
            _playerStateMachine.PlayerRunTimeData.CanThrowShuriken = playModeTestTool.IsShurikenUnlocked;
        }
        if(_playerStateMachine)
        {
            _playerStateMachine.PlayerRunTimeData.CanStrongAttack = playModeTestTool.IsStrongAttackUnlocked;
        }
        GameManager.Instance.DataManager.OutGameData.IsStoryMode = playModeTestTool.IsStoryMode;

        // Infinite stamina is applied by setting the story-mode stamina to 1000, and only when a
        // player state machine exists. With the flag off, the stored stamina is left unchanged.
        if(_playerStateMachine && playModeTestTool.IsStaminaInfinite)
        {
            GameManager.Instance.DataManager.OutGameData.StoryModeStamina = 1000; // 스태미나를 최대치로 설정
        }
    }

    /// <summary>
    /// Unity calls OnEnable before Start on the first enable, so the panel is built from the
    /// PlayModeTestTool flags as they stand in the Inspector. Each re-enable rebuilds the whole
    /// tree through BuildUI.
    /// </summary>
    private void OnEnable()
    {
        // UIDocument에서 VisualElement 트리를 가져옴
        uiDocument.sortingOrder = 32767; // 최상단에 표시되도록 설정
        rootElement = uiDocument.rootVisualElement;
        // The panel starts closed, so the first toggle press opens it.
        rootElement.style.visibility = Visibility.Hidden; // 시작 시 숨김
        BuildUI();

        // UIDocument가 입력을 받을 수 있도록 상호작용 모드 설정
        EnsureUIDocumentCanReceiveInput();

    }

    /// <summary>
    /// Runs three steps each frame. It re-applies the sorting order of 32767 if anything changed
    /// it, re-applies picking modes while the panel is open, then checks for the toggle key.
    /// </summary>
    private void Update()
    {
        // UIDocument의 sortingOrder가 변경되지 않도록 보장
        if (uiDocument.sortingOrder != 32767)
        {
            uiDocument.sortingOrder = 32767;
        }

        // 창이 떠 있는 동안 입력 설정을 유지
        if (rootElement != null && rootElement.style.visibility == Visibility.Visible)
        {
            EnsureUIDocumentCanReceiveInput();
        }

        // Both input paths feed one flag, so a single press seen by both the Input System and the
        // legacy Input Manager toggles the panel once. Toggling on each check separately would
        // open and then close the panel in the same frame.
        bool shouldToggle = false;

        // 1. Input System 패키지 체크
        if (Keyboard.current != null && Keyboard.current.backquoteKey.wasPressedThisFrame)
        {
            shouldToggle = true;
        }

        // 2. 구형 Input Manager 체크 (설정 확인용/테스트용)
        if (!shouldToggle && Input.GetKeyDown(toggleKey))
        {
            shouldToggle = true;
        }

        if (shouldToggle)
        {
            Debug.Log("[InGameDebugTool] Toggle key pressed!");
            ToggleDebugUI();
        }
    }

    /// <summary>
    /// Returns early if there is no UIDocument or PanelSettings. Otherwise it sets the full-screen
    /// root to ignore pointer hits, so clicks outside the panel pass through. The container and its
    /// interactive descendants are set to receive hits.
    /// </summary>
    private void EnsureUIDocumentCanReceiveInput()
    {
        if (uiDocument == null || uiDocument.panelSettings == null)
        {
            return;
        }

        PanelSettings panelSettings = uiDocument.panelSettings;

        // 루트는 클릭을 통과시키고, 컨테이너와 상호작용 요소만 입력을 받도록 설정
        if (rootElement != null)
        {
            rootElement.pickingMode = PickingMode.Ignore;

            // 컨테이너 내부 요소(버튼 등)의 Hover 효과 등을 위해 Container는 항상 Position 유지
            if (container != null)
            {
                container.pickingMode = PickingMode.Position;

                // 재귀적 Picking Mode 설정
                SetPickingModeRecursive(container, PickingMode.Position);
            }
        }
    }

    /// <summary>
    /// Walks the whole subtree depth-first and sets PickingMode.Position only on Button, Toggle and
    /// ScrollView elements. Every other element keeps the picking mode it already had.
    /// </summary>
    private void SetPickingModeRecursive(VisualElement element, PickingMode mode)
    {
        if (element == null) return;

        // Button, Toggle, Scrollview 등 상호작용이 필요한 요소만 Position 모드로
        if (element is Button || element is Toggle || element is ScrollView)
        {
            element.pickingMode = PickingMode.Position;
        }

        foreach (var child in element.Children())
        {
            SetPickingModeRecursive(child, mode);
        }
    }

    /// <summary>
    /// Treats the root's visibility as the open or closed state and flips it. The "UI" action map
    /// is enabled while the panel is open and disabled when it closes. If the input asset has no
    /// map with that name, only the visibility changes.
    /// </summary>
    private void ToggleDebugUI()
    {
        bool isVisible = rootElement.style.visibility == Visibility.Visible;

        // UI 액션 맵을 직접 제어합니다.
        InputActionMap uiMap = GameManager.Instance.InputManager.InputActionAsset.FindActionMap("UI");
        if (isVisible) // 창을 닫을 때
        {

            rootElement.style.visibility = Visibility.Hidden;
            if (uiMap != null)
            {
                uiMap.Disable();
            }
        }
        else // 창을 열 때
        {

            rootElement.style.visibility = Visibility.Visible;
            if (uiMap != null)
            {
                uiMap.Enable();
            }
        }
    }

    private void BuildUI()
    {
        // Clearing first lets BuildUI run on every OnEnable without stacking a second copy of the
        // panel in the root.
        rootElement.Clear();

        // 전체 화면을 감싸는 RootElement가 Position 모드인 상태로 컨테이너가 그려지면
        // 컨테이너 외부 영역이라도 RootElement가 Hit Test를 수행하여 Picking Mode가 전파될 수 있음.
        // RootElement는 보이지 않는 화면 영역이므로 Ignore로 설정하여 클릭을 통과시키고,
        // 실제 UI 요소(Container, Button)에게서만 Picking을 받도록 합니다.
        rootElement.pickingMode = PickingMode.Ignore;

        // 1. 메인 컨테이너 생성 및 스타일 적용
        container = new VisualElement
        {
            name = "DebugContainer"
        };

        // 컨테이너는 배경색이 있으므로 Position 유지
        container.pickingMode = PickingMode.Position;
        // Absolute positioning pins the 250-pixel-wide panel 10 pixels from the top-left corner,
        // outside the normal flow of the document's layout.
        container.style.position = Position.Absolute;
        container.style.top = new Length(10, LengthUnit.Pixel);
        container.style.left = new Length(10, LengthUnit.Pixel);
        container.style.width = new Length(250, LengthUnit.Pixel);
        container.style.paddingBottom = new Length(5, LengthUnit.Pixel);
        container.style.backgroundColor = new Color(0.1f, 0.1f, 0.1f, 0.8f);
        container.style.borderTopLeftRadius = new Length(5, LengthUnit.Pixel);
        container.style.borderTopRightRadius = new Length(5, LengthUnit.Pixel);
        container.style.borderBottomLeftRadius = new Length(5, LengthUnit.Pixel);
        container.style.borderBottomRightRadius = new Length(5, LengthUnit.Pixel);
        container.style.flexDirection = FlexDirection.Column; // 버튼들이 세로로 배치되도록 설정

        // 좌우 여백 추가 (container 안의 상단 가운데)
        VisualElement paddingWrapper = new VisualElement();
        paddingWrapper.style.paddingLeft = new Length(5, LengthUnit.Pixel);
        paddingWrapper.style.paddingRight = new Length(5, LengthUnit.Pixel);
        container.Add(paddingWrapper);

        // 2. 버튼 생성 및 스타일 적용 (컨테이너 내부 요소들을 구성)
        godModeButton = new Button(ToggleGodMode) { text = $"무적 모드: {(playModeTestTool.IsPlayerInvincible ? "ON" : "OFF")}" };
        ApplyCommonButtonStyle(godModeButton);
        // The initial label and colors follow the same rule as ToggleGodMode: green with black
        // text when invincible, default gray with white text otherwise.
        godModeButton.style.backgroundColor = playModeTestTool.IsPlayerInvincible ? Color.green : defaultButtonColor;
        godModeButton.style.color = playModeTestTool.IsPlayerInvincible ? Color.black : Color.white;
        godModeButton.style.marginTop = 15; // 간격 조정
        paddingWrapper.Add(godModeButton);

        var refillButton = new Button(ToggleRefillSubMenu) { text = "자원들 충전" };
        ApplyCommonButtonStyle(refillButton);
        paddingWrapper.Add(refillButton);

        // 하위 메뉴 컨테이너 생성 (자원 충전용)
        refillSubMenu = new VisualElement
        {
            name = "자원 충전 메뉴",
            style =
            {
                display = DisplayStyle.None, // 처음에는 숨김
                marginLeft = 15, // 왼쪽 들여쓰기
                marginTop = 5
            }
        };
        paddingWrapper.Add(refillSubMenu);

        // 상태 해금 메뉴 버튼 및 컨테이너
        var statusUnlockButton = new Button(ToggleStatusUnlockSubMenu) { text = "상태 해금" };
        ApplyCommonButtonStyle(statusUnlockButton);
        paddingWrapper.Add(statusUnlockButton);

        // Both sub-menus start with display None. Their toggle methods treat any value other than
        // Flex as hidden, so the first press shows them.
        statusUnlockSubMenu = new VisualElement
        {
            name = "상태 해금 메뉴",
            style =
            {
                display = DisplayStyle.None, // 처음에는 숨김
                marginLeft = 15, // 왼쪽 들여쓰기
                marginTop = 5
            }
        };
        paddingWrapper.Add(statusUnlockSubMenu);

        // 수리검 대쉬 해금 토글
        var shurikenToggle = new Toggle("수리검 대쉬 해금") { value = playModeTestTool.IsShurikenUnlocked };
        // The value is set in the initializer before the callback is registered, so building the
        // panel does not call ToggleShurikenDashUnlock. Only user changes do, and each change
        // writes through to the player's runtime data.
        shurikenToggle.RegisterValueChangedCallback(evt => ToggleShurikenDashUnlock(evt.newValue));
        ApplySubToggleStyle(shurikenToggle); // 서브 토글 스타일 적용
        statusUnlockSubMenu.Add(shurikenToggle);

        // 강공격 해금 토글
        var strongAttackToggle = new Toggle("강공격 해금") { value = playModeTestTool.IsStrongAttackUnlocked };
        strongAttackToggle.RegisterValueChangedCallback(evt => ToggleStrongAttackUnlock(evt.newValue));
        ApplySubToggleStyle(strongAttackToggle); // 서브 토글 스타일 적용
        statusUnlockSubMenu.Add(strongAttackToggle);

        // Also placed in the status-unlock sub-menu. Its changes go through ToggleStoryMode to
        // both the PlayModeTestTool and the out-game data.
        var Storymod = new Toggle("스토리모드 여부") { value = playModeTestTool.IsStoryMode };
        Storymod.RegisterValueChangedCallback(evt => ToggleStoryMode(evt.newValue));
        ApplySubToggleStyle(Storymod); // 서브 토글 스타일 적용
        statusUnlockSubMenu.Add(Storymod);

        // 하위 메뉴에 스태미나 충전 버튼 추가
        var refillStaminaButton = new Button(RefillStamina) { text = "스태미나 충전" };
        ApplySubButtonStyle(refillStaminaButton); // 하위 메뉴용 스타일 적용
        refillSubMenu.Add(refillStaminaButton);

        // 하위 메뉴에 스킬게이지 충전 버튼 추가
        var refillSkillGaugeButton = new Button(RefillSkillGauge) { text = "스킬게이지 충전" };
        ApplySubButtonStyle(refillSkillGaugeButton); // 하위 메뉴용 스타일 적용
        refillSubMenu.Add(refillSkillGaugeButton);

        var restartButton = new Button(RestartScene) { text = "씬 재시작" };
        ApplyCommonButtonStyle(restartButton);
        restartButton.style.marginTop = 15; // 간격 조정
        paddingWrapper.Add(restartButton);

        paddingWrapper.Add(new Label("씬 관리자") { style = { color = Color.white, marginTop = 10, marginBottom = 5, unityFontStyleAndWeight = FontStyle.Bold, unityFont = textFont } });
        var sceneListToggle = new Button(ToggleSceneList) { text = "씬 선택하기" };
        ApplyCommonButtonStyle(sceneListToggle);
        paddingWrapper.Add(sceneListToggle);

        sceneListScrollView = new ScrollView(ScrollViewMode.VerticalAndHorizontal) { name = "SceneListScrollView" };
        // Unlike the other sub-menus, the scene list starts visible with display Flex, so the
        // first ToggleSceneList press hides it.
        sceneListScrollView.style.display = DisplayStyle.Flex;
        sceneListScrollView.style.maxHeight = new Length(150, LengthUnit.Pixel); // 최대 높이 설정
        sceneListScrollView.style.marginLeft = new Length(15, LengthUnit.Pixel);
        paddingWrapper.Add(sceneListScrollView);

        if (buildSceneNames == null || buildSceneNames.Count == 0)
        {
            sceneListScrollView.Add(new Label("씬 목록이 비어있습니다. 에디터에서 업데이트 해주세요.") { style = { color = Color.yellow, whiteSpace = WhiteSpace.Normal, unityFont = textFont } });
        }
        else
        {
            foreach (var sceneName in buildSceneNames)
            {
                string capturedSceneName = sceneName;
                // Each button's handler captures its own copy of the name, so a button loads the
                // scene it shows. For example, the second entry calls GoToScene with the second
                // name.
                var sceneButton = new Button(() => GoToScene(capturedSceneName)) { text = sceneName };
                ApplySceneListButtonStyle(sceneButton); // 씬 목록에 어울리는 스타일 적용
                sceneListScrollView.Add(sceneButton);
            }
        }

        paddingWrapper.Add(new Label("언어 설정") { style = { color = Color.white, marginTop = 10, marginBottom = 5, unityFontStyleAndWeight = FontStyle.Bold, unityFont = textFont } });
        var localeListToggle = new Button(ToggleLocaleList) { text = "언어 선택하기" };
        ApplyCommonButtonStyle(localeListToggle);
        paddingWrapper.Add(localeListToggle);

        localeContainer = new VisualElement { name = "LocaleContainer" };
        localeContainer.style.flexDirection = FlexDirection.Column;
        localeContainer.style.display = DisplayStyle.None; // 처음에는 숨김
        localeContainer.style.marginLeft = new Length(15, LengthUnit.Pixel);
        paddingWrapper.Add(localeContainer);

        // Cleared before refilling because Dictionary.Add throws on a key that is already present.
        // That would happen when the same locales are added on a second build.
        localeButtons.Clear();
        foreach (var locale in LocalizationSettings.AvailableLocales.Locales)
        {
            var capturedLocale = locale; // 클로저 문제 방지
            var localeButton = new Button(() => ChangeLocale(capturedLocale)) { text = locale.LocaleName };
            ApplySubButtonStyle(localeButton);
            // Only the currently selected locale starts highlighted in green with black text. The
            // other buttons keep the sub-button style.
            if (LocalizationSettings.SelectedLocale == capturedLocale) // 초기 상태 설정
            {
                localeButton.style.backgroundColor = Color.green;
                localeButton.style.color = Color.black;
            }
            localeContainer.Add(localeButton);
            localeButtons.Add(capturedLocale, localeButton);
        }

        // 완성된 UI를 Root에 추가
        rootElement.Add(container);
    }

    /// <summary>
    /// Shared base look for top-level buttons: the configured font, a dark gray fill, white text,
    /// 30-pixel height, no borders and 3-pixel rounded corners.
    /// </summary>
    private void ApplyCommonButtonStyle(Button button)
    {
        IStyle style = button.style;
        style.unityFont = textFont;
        style.backgroundColor = defaultButtonColor;
        style.color = Color.white;
        style.height = new Length(30, LengthUnit.Pixel);
        style.marginBottom = new Length(5, LengthUnit.Pixel);
        style.borderTopWidth = 0;
        style.borderBottomWidth = 0;
        style.borderLeftWidth = 0;
        style.borderRightWidth = 0;
        style.borderTopLeftRadius = new Length(3, LengthUnit.Pixel);
        style.borderTopRightRadius = new Length(3, LengthUnit.Pixel);
        style.borderBottomLeftRadius = new Length(3, LengthUnit.Pixel);
        style.borderBottomRightRadius = new Length(3, LengthUnit.Pixel);
    }

    /// <summary>
    /// Applies the common style first and then overrides only the fill and height, so sub-buttons
    /// keep the shared font, borders and corner radii.
    /// </summary>
    private void ApplySubButtonStyle(Button button)
    {
        ApplyCommonButtonStyle(button);
        button.style.backgroundColor = new Color(0.4f, 0.4f, 0.4f); // 하위 버튼은 약간 밝은 회색 배경색 사용
        button.style.height = new Length(25, LengthUnit.Pixel); // 하위 버튼은 높이를 낮춤
    }

    private void ApplySubToggleStyle(Toggle toggle)
    {
        IStyle style = toggle.style;
        style.unityFont = textFont;
        style.color = Color.white;
        style.height = new Length(25, LengthUnit.Pixel);
        style.marginLeft = new Length(5, LengthUnit.Pixel); // 왼쪽 여백 추가
    }

    private void ApplyCommonToggleStyle(Toggle toggle)
    {
        IStyle style = toggle.style;
        style.unityFont = textFont;
        style.color = Color.white;
        style.height = new Length(30, LengthUnit.Pixel);
        style.marginBottom = new Length(5, LengthUnit.Pixel);
    }

    /// <summary>
    /// Scene buttons use square corners, left-aligned text with 10 pixels of left padding and
    /// 2-pixel spacing between them. Unlike the other button styles, this one sets no font.
    /// </summary>
    private void ApplySceneListButtonStyle(Button button)
    {
        IStyle style = button.style;
        style.backgroundColor = new Color(0.3f, 0.3f, 0.3f); // 기존 버튼과 약간 다른 색상
        style.color = Color.white;
        style.height = new Length(25, LengthUnit.Pixel); // 높이 조절
        style.marginBottom = new Length(2, LengthUnit.Pixel);
        style.borderTopWidth = 0;
        style.borderBottomWidth = 0;
        style.borderLeftWidth = 0;
        style.borderRightWidth = 0;
        style.borderTopLeftRadius = 0;
        style.borderTopRightRadius = 0;
        style.borderBottomLeftRadius = 0;
        style.borderBottomRightRadius = 0;
        style.unityTextAlign = TextAnchor.MiddleLeft; // 씬 이름은 왼쪽 정렬
        style.paddingLeft = new Length(10, LengthUnit.Pixel);
    }

    private void ChangeLocale(Locale newLocale)
    {
        // Choosing the locale that is already active returns without touching LocalizationSettings
        // or the buttons.
        if (LocalizationSettings.SelectedLocale == newLocale) return;

        LocalizationSettings.SelectedLocale = newLocale;

        // 모든 로케일 버튼의 색상을 초기화/갱신
        foreach (var pair in localeButtons)
        {
            // Every button is recolored on each change, so only the new locale's button ends up
            // green. For example, switching from the first locale to the second turns the first
            // button back to the default gray and the second green.
            bool isSelected = pair.Key == newLocale;
            pair.Value.style.backgroundColor = isSelected ? Color.green : defaultButtonColor;
            pair.Value.style.color = isSelected ? Color.black : Color.white;
        }
    }

    /// <summary>
    /// Flips the scene list between shown and hidden. Any display value other than Flex counts as
    /// hidden, so the next call shows the list.
    /// </summary>
    public void ToggleSceneList()
    {
        if (sceneListScrollView != null)
        {
            bool isCurrentlyVisible = sceneListScrollView.style.display == DisplayStyle.Flex;
            sceneListScrollView.style.display = isCurrentlyVisible ? DisplayStyle.None : DisplayStyle.Flex;
        }
    }

    public void ToggleLocaleList()
    {
        if (localeContainer != null)
        {
            bool isCurrentlyVisible = localeContainer.style.display == DisplayStyle.Flex;
            // Set before the display flips: true when the list is about to be shown, false when it
            // is about to be hidden.
            IsLocalizationEnabled = !isCurrentlyVisible;
            localeContainer.style.display = isCurrentlyVisible ? DisplayStyle.None : DisplayStyle.Flex;
        }
    }

    /// <summary>
    /// Shows or hides the stamina and skill-gauge buttons. It does nothing if BuildUI has not yet
    /// created the sub-menu.
    /// </summary>
    public void ToggleRefillSubMenu()
    {
        if (refillSubMenu != null)
        {
            bool isCurrentlyVisible = refillSubMenu.style.display == DisplayStyle.Flex;
            refillSubMenu.style.display = isCurrentlyVisible ? DisplayStyle.None : DisplayStyle.Flex;
        }
    }

    public void ToggleStatusUnlockSubMenu()
    {
        if (statusUnlockSubMenu != null)
        {
            bool isCurrentlyVisible = statusUnlockSubMenu.style.display == DisplayStyle.Flex;
            statusUnlockSubMenu.style.display = isCurrentlyVisible ? DisplayStyle.None : DisplayStyle.Flex;
        }
    }

    // 수리검 대쉬 해금/잠금 토글

    public void ToggleShurikenDashUnlock(bool value)
    {
        // Writing to the PlayModeTestTool as well as the runtime data keeps the setting for the
        // next Start. A player state machine must exist when this is called: Start checks for one,
        // but this path does not.
        playModeTestTool.IsShurikenUnlocked = value;
        GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.CanThrowShuriken = value;
    }

    // 강공격 해금/잠금 토글
    public void ToggleStrongAttackUnlock(bool value)
    {
        playModeTestTool.IsStrongAttackUnlocked = value;
        GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.CanStrongAttack = value;
    }
    public void ToggleStoryMode(bool value)
    {
        playModeTestTool.IsStoryMode = value;
        GameManager.Instance.DataManager.OutGameData.IsStoryMode = value;
    }

    /// <summary>
    /// Flips the stored invincibility flag and pushes it to the player entity. It then refreshes
    /// the button text and colors to match; for example, OFF becomes ON with a green fill and black
    /// text.
    /// </summary>
    public void ToggleGodMode()
    {
        playModeTestTool.IsPlayerInvincible = !playModeTestTool.IsPlayerInvincible;
        GameManager.Instance.PlayerStateMachine.Entity.IsInvincible = playModeTestTool.IsPlayerInvincible;

        if (godModeButton != null)
        {
            godModeButton.text = $"무적 모드: {(playModeTestTool.IsPlayerInvincible ? "ON" : "OFF")}";
            godModeButton.style.backgroundColor = playModeTestTool.IsPlayerInvincible ? Color.green : defaultButtonColor;
            godModeButton.style.color = playModeTestTool.IsPlayerInvincible ? Color.black : Color.white;
        }
    }

    /// <summary>
    /// Passes a fixed amount of 1000 to the player's runtime data. RefillSkillGauge below does the
    /// same through AddSkillPoint.
    /// </summary>
    public void RefillStamina()
    {
        GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.AddStamina(1000);
    }

    public void RefillSkillGauge()
    {
        GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.AddSkillPoint(1000);
    }

    /// <summary>
    /// Hands the restart to GameManager, with nothing else done here.
    /// </summary>
    public void RestartScene()
    {
        GameManager.Instance.ReStartGame();
    }

    /// <summary>
    /// Passes the name exactly as stored in buildSceneNames to GameManager's scene change.
    /// </summary>
    public void GoToScene(string sceneName)
    {
        GameManager.Instance.MoveScene(sceneName);
    } 
}
