using System.Collections.Generic; // 리스트 컬렉션
using System.Linq;
using UnityEngine; // 기본 유니티
using UnityEngine.UI;

// 게임패드 조작키 설정 UI
public class GamePadBindingUI : SettingUIBase
{
    /// <summary>
    /// Gamepad rebinding screen: one button per binding slot plus a reset button, with a warning
    /// shown for any action left with no button.
    /// </summary>
    public OutGameButtonPannelPattern PannelPattern { get; private set; } = new OutGameButtonPannelPattern(); // 패턴 로직

    /// <summary>
    /// Built at runtime from the panel's buttons, with the reset button always appended last.
    /// </summary>
    private List<OutGameButtonUI> selectButtons = new List<OutGameButtonUI>(); // 버튼 리스트

    [SerializeField]
    private ResetKeySettings resetKeySettings;

    [SerializeField]
    private OutGameButtonUI defaultButton; // 기본값 복구 버튼

    [SerializeField]
    private RebindActionPannelUI pannelUI; // 패널 UI

    private void OnDisable()
    {
        // Listeners come off on disable because they are added again on each Initialize, which
        // would otherwise stack duplicates.
        UnsubscribeFromRebindEvents();
    }

    public void Initialize(IInputControllable controllable) // 초기화
    {
        inputControllable = controllable; // 입력 제어기 할당
        pannelUI.Initialize();
        pannelUI.SetActive(true);

        SettingPattern(); // 패턴 설정
        SubscribeToRebindEvents(); // 리바인딩 이벤트 구독
        gameObject.SetActive(true); // 활성화
        inputControllable.PushToUiStack(this, null); // UI 스택 등록
    }

    public void NonFocusInitialize()
    {
        pannelUI.Initialize(); // 패널 UI 초기화
        pannelUI.SetActive(true); // 하위 UI 활성화

        gameObject.SetActive(true); // 활성화
    }

    private void SettingPattern()
    {
        selectButtons.Clear(); // 리스트 초기화

        selectButtons.AddRange(pannelUI.OutGameButtons); // 패널 버튼 추가
        selectButtons.Add(defaultButton); // 기본값 버튼 추가

        // The final argument is 2 here where the other screens pass 1.
        PannelPattern.AttachViews(this, selectButtons, Singleton<GameManager>.Instance.GameSettingManager.GameSettingData, 2); // 패턴 바인딩
    }

    public override void TakeFocus() // 포커스 획득
    {
        PannelPattern.OnFocus(); // 포커스 로직
    }

    public override void ReleaseFocus() // 포커스 해제
    {
        PannelPattern.OnReleaseFocusNonVisualUpdate(); // 비주얼 업데이트 없이 해제
        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons); // 포커스 상실
    }

    public override bool HandleCancel() // 취소 처리
    {
        // Leaving is refused while any action has both slots empty; the screen pushes itself back
        // onto the stack and swallows the cancel.
        if (HasAnyEmptySlots())
        {
            inputControllable.PushToUiStack(this, null);
            return false;
        }

        VelvaBex.RunTime.UI.LoseAllFocus(selectButtons); // 포커스 상실
        return true; // 부모에게 전파
    }

    public override bool IsFocused()
    {
        // Always reports unfocused, whatever the pattern's own focus state is.
        return false; // 포커스 없음
    }

    public override void HandleNavigate(Vector2 direction) // 방향 입력
    {
        PannelPattern.OnHandleNavigate(direction); // 패턴 위임
    }

    public override void HandleSubmit() // 서브밋 입력
    {
        PannelPattern.OnHandleSubmit(OnButtonExecuted); // 패턴 위임
    }

    public override void OnViewEvented<T>(T view, ViewEventType viewEventType) // 뷰 이벤트
    {
        base.OnViewEvented(view, viewEventType); // 부모 호출

        if (view is not OutGameButtonUI selectedButton) // 타입 체크
            return;

        switch (viewEventType) // 이벤트 분기
        {
            case ViewEventType.Select: // 선택됨
                PannelPattern.HandleSelection(selectedButton);
                break;

            case ViewEventType.Click: // 클릭됨
                OnButtonExecuted(selectedButton);
                break;
        }
    }

    private void OnButtonExecuted(OutGameButtonUI button) // 버튼 실행
    {
        if (button.Key == "default") // 기본값 버튼
        {
            resetKeySettings.ResetKeySetting(); // 설정 초기화
            // After a reset every action has a binding again, so all warnings are hidden without
            // checking each row.
            ClearAllWarnings(); // 경고 초기화
        }
        else // 리바인딩 버튼
        {
            // Every button other than reset is expected to carry a RebindActionUI component.
            button.GetComponent<RebindActionUI>().StartRebinding(); // 리바인딩 시작
        }
    }

    private void ClearAllWarnings() // 모든 경고 초기화
    {
        if (pannelUI == null || pannelUI.warningObj == null) return; // Null 체크

        foreach (var warning in pannelUI.warningObj) // 경고 리스트 순회
        {
            if (warning != null) warning.color = Color.clear; // 투명화
        }
    }

    #region 리바인딩 이벤트 구독/해제 및 체크

    private void SubscribeToRebindEvents() // 이벤트 구독
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return; // Null 체크

        foreach (var button in pannelUI.OutGameButtons) // 버튼 리스트 순회
        {
            var rebindUI = button.GetComponent<RebindActionUI>(); // 리바인딩 컴포넌트 가져오기
            if (rebindUI != null && rebindUI.IsGamePad) // 게임패드 버튼
            {
                // Only gamepad rebind buttons are watched, since the empty-slot warnings cover
                // gamepad bindings only.
                rebindUI.OnKeyChangComplete.AddListener(CheckEmptySlots); // 이벤트 등록
            }
        }
    }

    private void UnsubscribeFromRebindEvents() // 이벤트 구독 해제
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return; // Null 체크

        foreach (var button in pannelUI.OutGameButtons) // 버튼 리스트 순회
        {
            var rebindUI = button.GetComponent<RebindActionUI>(); // 리바인딩 컴포넌트 가져오기
            if (rebindUI != null && rebindUI.IsGamePad) // 게임패드 버튼
            {
                rebindUI.OnKeyChangComplete.RemoveListener(CheckEmptySlots); // 이벤트 해제
            }
        }
    }

    /// <summary>
    /// Called after each finished rebind; any change can empty or fill another row, so the whole
    /// panel is rechecked.
    /// </summary>
    private void CheckEmptySlots(OutGameButtonUI changedButton) // 빈 슬롯 체크
    {
        var rebindUI = changedButton.GetComponent<RebindActionUI>();
        if (rebindUI == null || !rebindUI.IsGamePad) return;

        // 전체 리바인딩 버튼 체크 (행 단위)
        CheckAllActionsInPanel();
    }

    // 패널 내 모든 액션을 체크하여 바인딩 여부 확인 (행 단위)
    private void CheckAllActionsInPanel()
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return;

        // 게임패드 리바인딩 버튼들만 필터링
        var rebindableButtons = pannelUI.OutGameButtons
            .Select(b => b.GetComponent<RebindActionUI>())
            .Where(r => r != null && r.IsGamePad)
            .ToList();

        // 액션별로 그룹화 (행 단위)
        var grouped = rebindableButtons.GroupBy(r => new { r.ActionName, r.CompositePart }).ToList();

        // Only groups with exactly two buttons count as a row; groups of another size are skipped
        // and their warnings stay unchanged.
        foreach (var group in grouped)
        {
            var rows = group.ToList();

            // 일반 액션 (2개 슬롯)
            if (rows.Count == 2)
            {
                // An empty composite part is passed on as null.
                string part = string.IsNullOrEmpty(group.Key.CompositePart) ? null : group.Key.CompositePart;
                int emptyCount = 0;

                foreach (var row in rows)
                {
                    string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(row.ActionName, true, row.SlotIndex, part);
                    if (string.IsNullOrEmpty(path))
                    {
                        emptyCount++;
                    }
                }

                // 해당 행의 경고 UI 업데이트
                var firstButton = rows.OrderBy(s => s.SlotIndex).First();
                // Row number comes from the position of the lower slot among the gamepad buttons
                // divided by two, e.g. positions 4 and 5 give row 2; this holds only if each row's
                // two buttons sit next to each other in panel order.
                int rowIndex = rebindableButtons.IndexOf(firstButton) / 2;
                // The warning shows only when both slots are empty; one bound slot is enough to
                // clear it.
                UpdateWarningColor(rowIndex, emptyCount == 2);
            }
        }
    }

    private void UpdateWarningColor(int rowIndex, bool isEmpty) // 경고 색상 업데이트
    {
        if (pannelUI == null || pannelUI.warningObj == null) return; // Null 체크
        if (rowIndex < 0 || rowIndex >= pannelUI.warningObj.Count) return; // 범위 체크

        // A warning is hidden by making it fully transparent rather than deactivating it.
        pannelUI.warningObj[rowIndex].color = isEmpty ? Color.white : Color.clear; // 색상 변경
    }

    /// <summary>
    /// Uses the same grouping and two-slot rule as the warning check, so the cancel lock matches
    /// what the warnings show.
    /// </summary>
    private bool HasAnyEmptySlots() // 빈 슬롯 존재 여부
    {
        if (pannelUI == null || pannelUI.OutGameButtons == null) return false; // Null 체크

        var rebindableButtons = pannelUI.OutGameButtons
            .Select(b => b.GetComponent<RebindActionUI>())
            .Where(r => r != null && r.IsGamePad)
            .ToList();

        var grouped = rebindableButtons.GroupBy(r => new { r.ActionName, r.CompositePart }).ToList();

        foreach (var group in grouped)
        {
            var rows = group.ToList();

            if (rows.Count == 2)
            {
                string part = string.IsNullOrEmpty(group.Key.CompositePart) ? null : group.Key.CompositePart;
                int emptyCount = 0;

                foreach (var row in rows)
                {
                    string path = Singleton<GameManager>.Instance.InputManager.GetBindingPath(row.ActionName, true, row.SlotIndex, part);
                    if (string.IsNullOrEmpty(path))
                    {
                        emptyCount++;
                    }
                }

                if (emptyCount == 2) return true;
            }
        }

        return false;
    }

    #endregion

    private void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.GameSettingManager != null) // 참조 유효성 확인
        {
            this.RemoveModel(Singleton<GameManager>.Instance.GameSettingManager.GameSettingData); // 데이터 바인딩 해제
        }
    }
}
