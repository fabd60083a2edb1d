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
        // The handler is subscribed but never removed, so it may still run after this object is
        // destroyed; that is why it checks for null.
        UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // This runs with no null check, unlike the locale handler, so TextMeshPro must be assigned
        // before Start.
        TextMeshPro.font = LocalizedUtil.GetDialogueFont();
        TextMeshPro.SetText(LocalizedData.LocalizedText);
        TextMeshPro.UpdateFontAsset();
    }
    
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
