/*
 * Maps table types to localization table names and loads the dialogue font from the font asset
 * table for the selected locale.
 */
using TMPro;
using UnityEngine.Localization.Settings;

public static class LocalizedUtil
{
    public const string FontTable = "FontTable";
    public const string DialogueTable = "DialogueTable";
    
    public const string DialogueFontKey = "DLG_Font";
    public const string DefaultFontKey = "Default_Font";
    
    /// <summary>
    /// The font is read from the asset table for the current locale, so each locale can supply its
    /// own TMP font asset.
    /// </summary>
    public static TMP_FontAsset GetDialogueFont() => LocalizationSettings.AssetDatabase.GetLocalizedAsset<TMP_FontAsset>(FontTable, DialogueFontKey);

    public static string GetTableTypeString(LocalizedTableType tableType)
    {
        switch (tableType)
        {
            case LocalizedTableType.UI:
                return "UITable";
            case LocalizedTableType.Notice:
                return "NoticeTable";
            case LocalizedTableType.Dialogue:
                return DialogueTable;
            case LocalizedTableType.ETC:
                return "ETCTable";
            // Any value not listed above falls back to the UI table.
            default:
                return "UITable";
        }
    }
}
