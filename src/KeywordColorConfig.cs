using UnityEngine;
using VelvaBex.SerializableDictionary;

/// <summary>
/// Colours of tagged keywords in dialogue, by tag name.
/// </summary>
[CreateAssetMenu(fileName = "KeywordColorConfig", menuName = "Dialogue/Keyword Color Config")]
public class KeywordColorConfig : ScriptableObject
{
    public SerializableDictionary<string, Color> Map = new SerializableDictionary<string, Color>();
}
