/*
 * Sets a screen-space TextMeshProUGUI to the localized string and dialogue font, and applies a
 * per-locale font size when one is defined. The text is set once in Start and again on each locale
 * change.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LocalizedTextUI : MonoBehaviour
{
    public TextMeshProUGUI TextMeshProUGUI;
    public LocalizedData LocalizedData = new LocalizedData();
    /// <summary>
    /// Captured once in Start, before any localized size has been written over the field.
    /// </summary>
    private float defaultFontSize;

    public string OriginalText
    {
        get => TextMeshProUGUI != null ? TextMeshProUGUI.text : string.Empty;
    }

    void Start()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // A locale without a font size entry gets the label's own size back.
        defaultFontSize = TextMeshProUGUI.fontSize;
        // Example: with a label size of 36 and a locale entry of 30, switching to a locale with no
        // entry restores 36, not 30, because the fallback is the value saved in Start.
        TextMeshProUGUI.fontSize = LocalizedData.LocalizedFontSize ?? defaultFontSize;
        
        TextMeshProUGUI.font = LocalizedUtil.GetDialogueFont();
        TextMeshProUGUI.SetText(LocalizedData.LocalizedText);
        TextMeshProUGUI.UpdateFontAsset();
    }

    void OnDestroy()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLocalizedChanged;
    }
    
    private void OnLocalizedChanged(UnityEngine.Localization.Locale locale)
    {
        if (TextMeshProUGUI == null)
        {
            return;
        }
        
        // The same resolution as in Start is repeated here, so the size always follows the current
        // locale.
        TextMeshProUGUI.fontSize = LocalizedData.LocalizedFontSize ?? defaultFontSize;
        
        TextMeshProUGUI.font = LocalizedUtil.GetDialogueFont();
        TextMeshProUGUI.SetText(LocalizedData.LocalizedText);
        TextMeshProUGUI.UpdateFontAsset();
    }
}
