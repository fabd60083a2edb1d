/*
 * Drives one key-rebinding row that identifies a binding by action name, slot, optional composite
 * part and device kind (gamepad or keyboard/mouse); all binding work goes through the game's
 * InputManager. StartRebinding starts an interactive rebinding operation. On completion, the row
 * removes conflicting bindings, redraws, saves and reloads all bindings, and has the
 * ResetKeySettings subject notify every row to refresh. As an observer of that subject, the row
 * redraws on update notices and resets its own binding on reset notices. Drawing loads an icon
 * prefab through Addressables and keeps that handle until the next redraw or destruction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

/// <summary>
/// Rebinding UI 컴포넌트
/// 새로운 Input System 방식으로 키 리바인딩 처리
/// </summary>
public class RebindActionUI : Observer
{
    [Header("액션 설정")]
    [InputActionName]
    [SerializeField] private string actionName;
    [Tooltip("바인딩 슬롯 인덱스 (0 = 주키, 1 = 보조키)")]
    [SerializeField] private int slotIndex;
    [Tooltip("복합 바인딩 파트 (예: Positive, Negative) - None 선택 시 단일 바인딩")]
    [CompositePart]
    [SerializeField] private string compositePart = "";
    [SerializeField] public UnityEvent<OutGameButtonUI> OnKeyChangComplete = new UnityEvent<OutGameButtonUI>();

    [Header("UI 요소")]
    [SerializeField] private TMP_Text bindingDisplayNameText;
    [SerializeField] private GameObject selectedMarkObject;
    [SerializeField] private ResetKeySettings resetKeySettings;

    [Header("키 아이콘 표시")]
    [SerializeField] private bool useKeyIcon;
    [SerializeField] private Transform keyIconParent; // 아이콘을 생성할 부모
    private KeyIconDisplay keyIconPrefab;
    private KeyIconDisplay keyIconView;
    /// <summary>
    /// Stays default and invalid until the first icon draw, which is why every release checks
    /// IsValid first.
    /// </summary>
    private AsyncOperationHandle<GameObject> keyIconHandle;

    private Coroutine showBindTextCoroutine;
    private InputActionRebindingExtensions.RebindingOperation rebindingOperation;
    /// <summary>
    /// True when this slot has no binding path; it is set one frame after Start begins and again
    /// after each completed rebind.
    /// </summary>
    public bool IsEmpty { get; private set; } = false;
    public bool IsGamePad { get; set; }
    public string ActionName => actionName;
    public int SlotIndex => slotIndex;
    public string CompositePart => compositePart;
    /// <summary>
    /// The mask covers both notice types that OnNotify handles.
    /// </summary>
    public override int ObserverMask =>
        (int)ObserverType.UpdateKeySettings |
        (int)ObserverType.ResetKeySettings;

    /// <summary>
    /// A coroutine cannot start on an inactive object, so a redraw requested while inactive is
    /// recorded here and replayed by OnEnable.
    /// </summary>
    private bool _updatePending = false;

    private void OnEnable()
    {
        if (_updatePending)
        {
            ShowBindText();
            _updatePending = false;
        }
    }

    private IEnumerator Start()
    {
        yield return null;
        
        if (resetKeySettings != null)
        {
            Subscribe(resetKeySettings);
        }
        
        // An empty compositePart means a plain, non-composite binding and is passed as null; the
        // same conversion is repeated before every InputManager call.
        string partToUse = string.IsNullOrEmpty(compositePart) ? null : compositePart;
        var binding = Singleton<GameManager>.Instance.InputManager
            .GetBindingPath(actionName, IsGamePad, slotIndex, partToUse);
        IsEmpty = string.IsNullOrEmpty(binding);
    }

    /// <summary>
    /// 리바인딩 시작 (버튼 클릭 시 호출)
    /// </summary>
    public void StartRebinding()
    {
        // 키보드/마우스 타입 묶기
        var deviceType = Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType;

        // 디바이스 타입이 일치하지 않으면 리턴
        if (IsGamePad ? deviceType == InputDeviceType.MouseKeyboard : deviceType == InputDeviceType.Gamepad)
            return;

        string partToUse = string.IsNullOrEmpty(compositePart) ? null : compositePart;
        rebindingOperation = Singleton<GameManager>.Instance.InputManager.StartRebinding(
            actionName,
            IsGamePad,
            OnRebindComplete,
            OnRebindCancel,
            slotIndex,
            partToUse
        );

        // A null operation means no rebind started, so the selection mark stays hidden.
        if (rebindingOperation != null)
        {
            // Listening begins here; the completion or cancel callback passed above ends it.
            rebindingOperation.Start();

            if (selectedMarkObject != null)
            {
                selectedMarkObject.SetActive(true);
            }
        }
    }

    private void OnRebindComplete(InputActionRebindingExtensions.RebindingOperation operation)
    {
        // 충돌 제거 (Device Type에 맞는 바인딩만 제거)
        string partToUse = string.IsNullOrEmpty(compositePart) ? null : compositePart;
        // Reads back the path that was just written, so conflicts are removed against the new
        // binding rather than the old one.
        string newBinding = Singleton<GameManager>.Instance.InputManager.GetBindingPath(actionName, IsGamePad, slotIndex, partToUse);
        Singleton<GameManager>.Instance.InputManager.RemoveBindingConflicts(actionName, newBinding, IsGamePad, slotIndex, partToUse);
        
        ShowBindText();
        
        // 키가 바뀔 수 있는 상황이니까 저장 명령
        Singleton<GameManager>.Instance.InputManager.SaveAllBindings();
        Singleton<GameManager>.Instance.InputManager.ReloadAllBindings(); 
        // Notifying update makes every subscribed row redraw, so a row whose binding was cleared
        // as a conflict also shows the change.
        resetKeySettings?.UpdateKeySetting();
        
        // Disposing and clearing the operation lets the next StartRebinding create a fresh one.
        CleanupRebind();

        // 키가 바뀔 수 있는 상황이니까 이벤트 발동
        TryGetComponent(out OutGameButtonUI outGameButtonUI);
        // outGameButtonUI is null when this object has no OutGameButtonUI, and the event is still
        // raised.
        OnKeyChangComplete?.Invoke(outGameButtonUI);

        // 키 아이콘이 없을 수도 있으니 동기화
        IsEmpty = string.IsNullOrEmpty(newBinding);
    }

    private void OnRebindCancel()
    {
        Debug.Log("[RebindActionUI] Rebind cancelled");
        CleanupRebind();
    }

    /// <summary>
    /// Can run more than once: the null-conditional dispose and the reset to null make later calls
    /// only hide the mark. It runs after completion, after cancel and on destroy.
    /// </summary>
    private void CleanupRebind()
    {
        rebindingOperation?.Dispose();
        rebindingOperation = null;

        if (selectedMarkObject != null)
        {
            selectedMarkObject.SetActive(false);
        }
    }

    /// <summary>
    /// Stops any draw still running, so only the latest request finishes.
    /// </summary>
    public void ShowBindText()
    {
        if (isActiveAndEnabled)
        {
            if (showBindTextCoroutine != null)
            {
                StopCoroutine(showBindTextCoroutine);
            }
            showBindTextCoroutine = StartCoroutine(ShowBindTextAsync());
        }
        else
        {
            _updatePending = true;
        }
    }

    /// <summary>
    /// 바인딩 텍스트 표시
    /// </summary>
    private IEnumerator ShowBindTextAsync()
    {
        string partToUse = string.IsNullOrEmpty(compositePart) ? null : compositePart;
        string displayString = Singleton<GameManager>.Instance.InputManager.GetBindingDisplayString(actionName, IsGamePad, slotIndex, partToUse);

        // Both an empty string and "-" are shown as None.
        if (string.IsNullOrEmpty(displayString) || displayString == "-")
        {
            displayString = "None";
        }

        // The text label is cleared every time; the binding is drawn only through the icon, so
        // with useKeyIcon off the label stays empty.
        bindingDisplayNameText.text = "";
        
        if (useKeyIcon && keyIconParent != null)
        {
            // 일단 지우기
            foreach (Transform item in keyIconParent)
            {
                // Children tagged UI are kept; all others are earlier icons and are destroyed, so
                // repeated redraws do not stack icons.
                if (!item.CompareTag("UI"))
                {
                    Destroy(item.gameObject);
                }
            }
            keyIconView = null;
            // Releasing the previous prefab handle before the new load keeps at most one handle
            // held by this row.
            if (keyIconHandle.IsValid()) Addressables.Release(keyIconHandle);

            // 키 아이콘 표시
            string prefabName = "KeybindingNotice";
            // The field is assigned before the yield, so OnDestroy or the next redraw can release
            // the handle even if this coroutine is stopped mid-load.
            var handle = keyIconHandle = Addressables.LoadAssetAsync<GameObject>(prefabName);
            yield return handle;

            if (handle.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("Failed to load KeyIconDisplay prefab: " + prefabName);
                Addressables.Release(handle);
                yield break;
            }

            var prefab = handle.Result.GetComponent<KeyIconDisplay>();
            if (prefab == null)
            {
                Debug.LogError($"{prefabName} does not have KeyIconDisplay component!");
                Addressables.Release(handle);
                yield break;
            }

            // The handle stays loaded while the icon uses its assets; it is released on the next
            // rebuild or when this row is destroyed.
            keyIconView = Instantiate(prefab, keyIconParent);
            keyIconView.Hide();
            keyIconView.ShowKeyIcon(displayString, IsGamePad);
        }

        showBindTextCoroutine = null;
    }

    protected override void OnNotify()
    {
        base.OnNotify();
        // A reset notice resets this row's binding and redraws it; an update notice only redraws.
        if (LastObserverType == ObserverType.ResetKeySettings)
        {
            ResetButton();
        }
        else if(LastObserverType == ObserverType.UpdateKeySettings) { ShowBindText(); }
    }

    private void ResetButton()
    {
        string partToUse = string.IsNullOrEmpty(compositePart) ? null : compositePart;
        Singleton<GameManager>.Instance.InputManager.ResetBinding(actionName, IsGamePad, slotIndex, partToUse);
        ShowBindText();
    }

    /// <summary>
    /// Stops a pending draw, disposes any rebind in progress and releases the held prefab handle.
    /// </summary>
    private void OnDestroy()
    {
        if (showBindTextCoroutine != null)
        {
            StopCoroutine(showBindTextCoroutine);
            showBindTextCoroutine = null;
        }
        CleanupRebind();
        if (keyIconHandle.IsValid()) Addressables.Release(keyIconHandle);
    }
}
