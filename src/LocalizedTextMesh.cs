/*
 * Sets a world-space TextMeshPro to the localized string of its LocalizedData, using the dialogue
 * font for the selected locale. The text is set once in Start and again on every locale change.
 */
using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LocalizedTextMesh : MonoBehaviour
{
    public TextMeshPro TextMeshPro;
    public LocalizedData LocalizedData = new LocalizedData();

    public string OriginalText => TextMeshPro != null ? TextMeshPro.text : string.Empty;

    void Start()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // The font is assigned before the text, and UpdateFontAsset runs after both, so the new
        // text is built with the locale's font.
        TextMeshPro.font = LocalizedUtil.GetDialogueFont();
        TextMeshPro.SetText(LocalizedData.LocalizedText);
        TextMeshPro.UpdateFontAsset();
    }

    void OnDestroy()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged -= OnLocalizedChanged;
    }
    
    /// <summary>
    /// The null check lets a locale change that arrives after the text component is gone do
    /// nothing.
    /// </summary>
    private void OnLocalizedChanged(UnityEngine.Localization.Locale locale)
    {
        if (TextMeshPro == null)
        {
            return;
        }
        
        TextMeshPro.font = LocalizedUtil.GetDialogueFont();
        TextMeshPro.SetText(LocalizedData.LocalizedText);
        TextMeshPro.UpdateFontAsset();
    }
}
