/*
 * Shows on a UI Image the icon for the input currently bound to one action, and switches between
 * gamepad and keyboard/mouse art when the device changes. Each enable starts a coroutine that
 * loads the shared icon asset through Addressables. Only after that load succeeds does the
 * component subscribe to the input manager's device-change event and draw the first icon. Every
 * redraw turns the action into a binding display string, then looks that string up in the icon
 * asset. Disabling unsubscribes, clears the loaded flag and releases the asset, so the next enable
 * loads it again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

/// <summary>
/// 입력 장치 타입(키보드/게임패드)에 따라 자동으로 아이콘을 표시하는 컴포넌트
/// Image 컴포넌트가 있는 GameObject에 추가하여 사용
/// </summary>
[RequireComponent(typeof(Image))]
public class DeviceBindingImage : MonoBehaviour
{
    [Header("Binding Settings")]
    [Tooltip("액션 이름 (예: 'Jump', 'Horizontal:positive', 'Attack')")]
    [SerializeField] private string actionName;
    
    /// <summary>
    /// Selects the lookup path: only the Player map adds KB_/GP_/MS_ prefixes, and any other map
    /// passes the base action name through unchanged.
    /// </summary>
    [SerializeField] private ActionMapType actionMapType;

    private Image targetImage;
    private NoticeViewIconData iconData;
    /// <summary>
    /// Gates UpdateImage so nothing is drawn before the asset arrives; it is set only on a
    /// successful load and cleared on disable.
    /// </summary>
    private bool isIconDataLoaded = false;
    private AsyncOperationHandle<NoticeViewIconData> iconHandle;

    private void Awake()
    {
        targetImage = GetComponent<Image>();
    }

    private void OnEnable()
    {
        StartCoroutine(LoadIconDataAndSubscribe());
    }

    private void OnDisable()
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.InputManager != null)
        {
            Singleton<GameManager>.Instance.InputManager.OnDeviceChanged -= OnDeviceChanged;
        }

        isIconDataLoaded = false;
        iconData = null;
        if (iconHandle.IsValid())
        {
            Addressables.Release(iconHandle);
        }
    }

    private IEnumerator LoadIconDataAndSubscribe()
    {
        iconHandle =
            Addressables.LoadAssetAsync<NoticeViewIconData>("NoticeViewIconData");
        yield return iconHandle;

        if (iconHandle.Status == AsyncOperationStatus.Succeeded)
        {
            iconData = iconHandle.Result;
            isIconDataLoaded = true;
            
            // Device changes that happen before the asset loads are not seen, so the UpdateImage
            // call right after this draws for whatever device is in use at this moment.
            Singleton<GameManager>.Instance.InputManager.OnDeviceChanged += OnDeviceChanged;
            
            UpdateImage();
        }
        else
        {
            // A failed load is released at once; a loaded asset is held until the component is disabled.
            Addressables.Release(iconHandle);
        }
    }

    private void OnDeviceChanged(InputDeviceType deviceType)
    {
        UpdateImage();
    }

    private void UpdateImage()
    {
        // A SetActionName call made before loading ends returns here; the redraw after a
        // successful load then picks up the new name.
        if (!isIconDataLoaded || string.IsNullOrEmpty(actionName))
        {
            return;
        }
        StartCoroutine(SetKeyFromAction(actionName));
    }
    
    private IEnumerator SetKeyFromAction(string action)
    {
        bool isGamepad = Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad;
        
        string baseAction = action;
        string direction = null;
        
        // The optional part after the colon is the direction: "Horizontal:positive" splits into
        // base "Horizontal" and direction "positive", and any further colon parts are dropped.
        if (action.Contains(":"))
        {
            var splitAction = action.Split(':');
            baseAction = splitAction[0];
            direction = splitAction.Length > 1 ? splitAction[1] : null;
        }

        
        // 키보드-마우스-게임패드 바인딩 체크
        string searchKey;
        if (actionMapType == ActionMapType.Player)
        {
            // A prefix already in the name is stripped so it is not doubled: "KB_Jump" on a
            // gamepad becomes "Jump" and then "GP_Jump".
            if (baseAction.StartsWith("KB_") || baseAction.StartsWith("GP_") || baseAction.StartsWith("MS_"))
            {
                baseAction = baseAction.Substring(3);
            }

            if (isGamepad)
            {
                searchKey = "GP_" + baseAction;
            }
            else
            {
                searchKey = "KB_" + baseAction;
                // Keyboard and mouse share one device type, so the KB_ binding is tried first, and
                // the MS_ action is used when that has no display string or shows "-".
                var displayString = Singleton<GameManager>.Instance.InputManager.GetBindingDisplayString(searchKey, isGamepad, actionMapType, 0, direction);
                if (string.IsNullOrEmpty(displayString) || displayString == "-")
                {
                    searchKey = "MS_" + baseAction;
                }
            }
        }
        else
        {
            searchKey = baseAction;
        }
        
        string bindingString = Singleton<GameManager>.Instance.InputManager.GetBindingDisplayString(searchKey, isGamepad, actionMapType, 0, direction);

        // With no usable binding, the full original action string, direction included, becomes the
        // icon key, so an icon can be stored directly under that name.
        if (string.IsNullOrEmpty(bindingString) || bindingString == "-")
        {
            bindingString = action;
        }

        Sprite icon = iconData.GetIcon(bindingString, isGamepad);
        if (icon != null)
        {
            targetImage.sprite = icon;
            targetImage.enabled = true;
        }
        else
        {
            // Hiding the Image when nothing matches keeps the previous device's sprite from
            // staying on screen.
            targetImage.enabled = false;
        }

        yield break;
    }

    /// <summary>
    /// The new name takes effect at once if the asset is loaded, otherwise on the first redraw
    /// after loading.
    /// </summary>
    public void SetActionName(string newActionName)
    {
        actionName = newActionName;
        UpdateImage();
    }
}
