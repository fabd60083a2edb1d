/*
 * One cell of a notice, holding at most one icon in its key box and one text label. Awake hides
 * both parts, and each setter shows the part it fills and records it in IsSetIcon or IsSetText.
 * NoticeView reads these flags to decide whether the next piece goes into this item or a new one.
 * Key icons are resolved through the input manager's binding display strings, and common images by
 * name from the icon asset.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using Febucci.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class NoticeViewItem : MonoBehaviour
{
    [SerializeField] public TMP_Text Text;
    [SerializeField] public ResizeWithText KeyBox;
    [SerializeField] public LayoutElement LayoutElement;

    public RectTransform RectTransform;

    /// <summary>
    /// True once both parts are filled; NoticeView then puts no more content into this item.
    /// </summary>
    public bool IsPair => IsSetIcon && IsSetText;
    public bool IsSetIcon { get; set; }
    public bool IsSetText { get; set; }

    private void Awake()
    {
        RectTransform = GetComponent<RectTransform>();

        KeyBox.gameObject.SetActive(false);
        Text.gameObject.SetActive(false);
    }

    public void SetBlank(float width)
    {
        // Showing an icon resets this to 0, removing any blank width set earlier.
        LayoutElement.minWidth = width;
    }

    /// <summary>
    /// NoticeViewIconData에 직접 저장된 이미지를 사용합니다.
    /// </summary>
    public void SetImageFromCommon(string imageName, NoticeViewIconData iconData)
    {
        // A name found in the table but mapped to a null sprite counts as not found and hides the
        // key box.
        if (iconData.commonIconDictionary.TryGetValue(imageName, out Sprite sprite) && sprite != null)
        {
            IsSetIcon = true;
            KeyBox.gameObject.SetActive(true);
            KeyBox.SetIcon(sprite);
            SetBlank(0.0f);
            return;
        }
        
        IsSetIcon = false;
        KeyBox.gameObject.SetActive(false);
        Debug.LogWarning($"Common icon not found: {imageName}");
    }

    /// <summary>
    /// Addressables에서 비동기 로딩 완료를 기다린 후 사용해야 합니다.
    /// </summary>
    public IEnumerator SetKeyFromAction(string actionName, NoticeViewIconData iconData)
    {
        bool isGamepad = Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad;

        string baseAction = actionName;
        string direction = null;
        
        if (actionName.Contains(":"))
        {
            var splitAction = actionName.Split(':');
            baseAction = splitAction[0];
            direction = splitAction.Length > 1 ? splitAction[1] : null;
        }

        // A name like "KB_Horizontal:positive" becomes base "Horizontal" with direction
        // "positive", and then gets the prefix for the active device.
        if (baseAction.StartsWith("KB_") || baseAction.StartsWith("GP_") || baseAction.StartsWith("MS_"))
        {
            baseAction = baseAction.Substring(3);
        }

        string searchKey;
        if (isGamepad)
        {
            searchKey = "GP_" + baseAction;
        }
        else
        {
            searchKey = "KB_" + baseAction;
            // Keyboard and mouse share one device type, so a missing or "-" KB_ binding falls back
            // to the MS_ action.
            var displayString = Singleton<GameManager>.Instance.InputManager.GetBindingDisplayString(searchKey, isGamepad, 0, direction);
            if (string.IsNullOrEmpty(displayString) || displayString == "-")
            {
                searchKey = "MS_" + baseAction;
            }
        }
        
        string bindingString = Singleton<GameManager>.Instance.InputManager.GetBindingDisplayString(searchKey, isGamepad, 0, direction);
        if (string.IsNullOrEmpty(bindingString) || bindingString == "-")
        {
            Debug.Log($"No binding found for action '{searchKey}'. Trying to use original name '{actionName}' as direct icon key.");
            // The whole original string, prefix and direction included, becomes the icon key.
            bindingString = actionName;
        }

        Sprite icon = iconData.GetIcon(bindingString, isGamepad);
        if (icon != null)
        {
            IsSetIcon = true;
            KeyBox.gameObject.SetActive(true);
            KeyBox.SetIcon(icon);
            SetBlank(0.0f);
        }
        else
        {
            IsSetIcon = false;
            KeyBox.gameObject.SetActive(false);
            Debug.LogWarning($"Icon not found for key: {bindingString} (original action: {actionName})");
        }

        // Finishes in the same frame it starts; it is an iterator only so callers can yield on it.
        yield break;
    }

    public void SetNormalText(string text, bool useLocalization = true)
    {
        // Empty text marks the text part as unset and hides the label, so the item can take text
        // again.
        if(string.IsNullOrEmpty(text))
        {
            IsSetText = false;
            Text.gameObject.SetActive(false);
            return;
        }

        IsSetText = true;
        Text.gameObject.SetActive(true);
        Text.text = text;
        
        // Localization이 true일 때만 폰트 변경 (인스펙터 설정 유지)
        if (useLocalization)
        {
            Text.font = LocalizedUtil.GetDialogueFont();
        }
    }
}
