using System;
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LocalizedMultiStateTextUI : MonoBehaviour
{
    public TextMeshProUGUI TextMeshProUGUI;
    public LocalizedData[] LocalizedStates = new LocalizedData[2];

    public int currentStateIndex = 0;
    
    /// <summary>
    /// Once set by SetStateWithParameters, these stay in use for every later state change and
    /// locale change until replaced.
    /// </summary>
    private object[] cachedParameters;
    private float? defaultFontSize;

    // 상태 개수 확인
    public int StateCount => LocalizedStates?.Length ?? 0;

    // 원본 텍스트 (에디터에서 세팅된)
    public string OriginalText => TextMeshProUGUI != null ? TextMeshProUGUI.text : string.Empty;

    void Start()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // Start에서 초기 상태 설정 (파라미터 없이, Localize에서 파라미터 사용 가능)
        if (cachedParameters == null && StateCount > 0 && currentStateIndex >= 0 && currentStateIndex < StateCount)
        {
            UpdateText();
        }
    }

    void OnDestroy()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLocalizedChanged;
    }
    
    /// <summary>
    /// 언어가 변경되었을 때 텍스트를 업데이트합니다.
    /// </summary>
    private void OnLocalizedChanged(UnityEngine.Localization.Locale locale) => UpdateText();

    /// <summary>
    /// 현재 상태에 맞는 텍스트로 업데이트합니다.
    /// </summary>
    private void UpdateText()
    {
        if (TextMeshProUGUI == null || LocalizedStates == null || LocalizedStates.Length == 0)
        {
            return;
        }

        if (currentStateIndex < 0 || currentStateIndex >= LocalizedStates.Length)
        {
            Debug.LogWarning($"Invalid state index {currentStateIndex} on {gameObject.name}");
            return;
        }

        // 로컬라이즈된 원본 텍스트 가져오기
        string localizedString = LocalizedStates[currentStateIndex].LocalizedText;

        // 파라미터가 있으면 포맷팅 (string.Format)
        if (cachedParameters != null && cachedParameters.Length > 0)
        {
            // 안전 포맷팅
            try
            {
                localizedString = string.Format(localizedString, cachedParameters);
            }
            catch (FormatException e)
            {
                Debug.LogError(
                    $"string.Format 오류 on {gameObject.name}: {e.Message}\n텍스트: " + localizedString);
                return;
            }
        }
        else
        {
            // 파라미터 없으면 원본 그대로 사용
            if (localizedString.Contains("{0}") || localizedString.Contains("{1}"))
            {
                // 파라미터 미제공 시 skip
                return;
            }
        }

        // A locale without a font size entry gets the label's own size back.
        defaultFontSize ??= TextMeshProUGUI.fontSize;
        TextMeshProUGUI.fontSize = LocalizedStates[currentStateIndex].LocalizedFontSize ?? defaultFontSize.Value;
        
        // The font is always replaced with the localized dialogue font, whatever the table type.
        TextMeshProUGUI.font = LocalizedUtil.GetDialogueFont();

        // TMP UI에 텍스트 적용
        TextMeshProUGUI.SetText(localizedString);
        // Run after the font and text change so the text is redrawn with the new font asset.
        TextMeshProUGUI.UpdateFontAsset();
    }

    /// <summary>
    /// 특정 인덱스의 상태로 변경합니다.
    /// </summary>
    /// <param name="index">변경할 상태 인덱스 (0부터 시작)</param>
    public void SetState(int index)
    {
        if (index < 0 || index >= StateCount)
        {
            Debug.LogWarning($"Invalid state index {index}. Valid range: 0-{StateCount - 1}");
            return;
        }

        currentStateIndex = index;
        UpdateText();
    }

    /// <summary>
    /// 다음 상태로 변경합니다. (마지막이면 처음으로 순환)
    /// </summary>
    public void NextState()
    {
        if (StateCount == 0) return;
        currentStateIndex = (currentStateIndex + 1) % StateCount;
        UpdateText();
    }

    /// <summary>
    /// 토글 방식으로 상태를 변경합니다 (상태가 2개일 때만 사용 가능).
    /// </summary>
    public void ToggleState()
    {
        if (StateCount != 2)
        {
            Debug.LogWarning($"ToggleState는 상태가 2개일 때만 사용 가능합니다. 현재: {StateCount}개");
            return;
        }
        // Any index other than 0 becomes 0.
        currentStateIndex = currentStateIndex == 0 ? 1 : 0;
        UpdateText();
    }

    /// <summary>
    /// 동적 파라미터를 포함하여 상태를 변경합니다.
    /// </summary>
    /// <param name="index">변경할 상태 인덱스 (0부터 시작)</param>
    /// <param name="args">포맷팅할 파라미터 (예: "123", "Hello")</param>
    public void SetStateWithParameters(int index, params object[] args)
    {
        if (index < 0 || index >= StateCount)
        {
            Debug.LogWarning($"Invalid state index {index}. Valid range: 0-{StateCount - 1}");
            return;
        }

        currentStateIndex = index;
        // Stored before UpdateText so that later locale changes format with the same arguments.
        cachedParameters = args;
        UpdateText();
    }

    /// <summary>
    /// Key를 통해 상태를 변경합니다.
    /// </summary>
    /// <param name="key">변경할 상태의 Key</param>
    public bool SetStateByKey(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("Key is null or empty on " + gameObject.name);
            return false;
        }

        // The first state with a matching key wins. A null LocalizedStates array throws here
        // because it is not checked.
        for (int i = 0; i < LocalizedStates.Length; i++)
        {
            if (LocalizedStates[i] != null && LocalizedStates[i].Key == key)
            {
                SetState(i);
                return true;
            }
        }
        Debug.LogWarning($"Key '{key}' not found in LocalizedStates on {gameObject.name}");
        return false;
    }
    
    public bool SetStateByKeyWithParameters(string key, params object[] args)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("Key is null or empty on " + gameObject.name);
            return false;
        }

        for (int i = 0; i < LocalizedStates.Length; i++)
        {
            if (LocalizedStates[i] != null && LocalizedStates[i].Key == key)
            {
                SetStateWithParameters(i, args);
                return true;
            }
        }
        Debug.LogWarning($"Key '{key}' not found in LocalizedStates on {gameObject.name}");
        return false;
    }
}
