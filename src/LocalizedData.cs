/*
 * Holds one localization entry, a key plus a table type, and resolves it against the selected
 * locale into a string, an asset, or an optional per-locale font size. The table type is converted
 * to a table name by LocalizedUtil.GetTableTypeString. Each property is read anew from
 * LocalizationSettings on every access.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

[System.Serializable]
public class LocalizedData
{
    [SerializeField] private string key;
    [SerializeField] private LocalizedTableType tableType;
    
    /// <summary>
    /// Maps a locale name to a font size; a locale missing from this map keeps the component's own
    /// size.
    /// </summary>
    [SerializeField] private SerializableDictionary<string, float> fontSizeData = new SerializableDictionary<string, float>();

    /// <summary>
    /// The string and asset lookups use the same table name and key, so one key can serve a text
    /// table and an asset table.
    /// </summary>
    public string LocalizedText => LocalizationSettings.StringDatabase.GetLocalizedString(LocalizedUtil.GetTableTypeString(tableType), key);
    public Object LocalizedAsset => LocalizationSettings.AssetDatabase.GetLocalizedAsset<Object>(LocalizedUtil.GetTableTypeString(tableType), key);
    public float? LocalizedFontSize
    {
        get
        {
            // Keyed by the selected locale's LocaleName. null means the component's own font size,
            // and it also throws if no locale is selected.
            if (fontSizeData.ContainsKey(LocalizationSettings.SelectedLocale.LocaleName))
            {
                return fontSizeData[LocalizationSettings.SelectedLocale.LocaleName];
            }

            return null;
        }
    }
    
    public string Key => key;
    public LocalizedTableType Type => tableType;

    public void SetKey(string newKey)
    {
        key = newKey;
    }
    public void SetTableType(LocalizedTableType newType)
    {
        tableType = newType;
    }
}
