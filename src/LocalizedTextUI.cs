using TMPro;
using UnityEngine;

[DisallowMultipleComponent]
public class LocalizedTextUI : MonoBehaviour
{
    public TextMeshProUGUI TextMeshProUGUI;
    public LocalizedData LocalizedData = new LocalizedData();

    public string OriginalText
    {
        get => TextMeshProUGUI != null ? TextMeshProUGUI.text : string.Empty;
    }

    void Start()
    {
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // The font size is only changed when this locale has an entry, so a size set for one
        // locale stays when switching to a locale without one.
        if (LocalizedData.LocalizedFontSize.HasValue)
        {
            TextMeshProUGUI.fontSize = LocalizedData.LocalizedFontSize.Value;
        }
        
        TextMeshProUGUI.font = LocalizedUtil.GetDialogueFont();
        TextMeshProUGUI.SetText(LocalizedData.LocalizedText);
        TextMeshProUGUI.UpdateFontAsset();
    }
    
    private void OnLocalizedChanged(UnityEngine.Localization.Locale locale)
    {
        if (TextMeshProUGUI == null)
        {
            return;
        }
        
        if (LocalizedData.LocalizedFontSize.HasValue)
        {
            TextMeshProUGUI.fontSize = LocalizedData.LocalizedFontSize.Value;
        }
        
        TextMeshProUGUI.font = LocalizedUtil.GetDialogueFont();
        TextMeshProUGUI.SetText(LocalizedData.LocalizedText);
        TextMeshProUGUI.UpdateFontAsset();
    }
}
