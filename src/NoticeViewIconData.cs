/*
 * Holds three name-to-sprite tables, common, keyboard/mouse and gamepad, and resolves an icon name
 * against them.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "NoticeViewIconData", menuName = "ScriptableObj/Tutorial/NoticeIconData", order = 2)]
public class NoticeViewIconData : ScriptableObject
{
    /// <summary>
    /// Addressables에서 비동기 로딩 완료를 기다린 후 사용해야 합니다.
    /// </summary>
    public Sprite GetIcon(string bindingString, bool isGamepad)
    {
        // Lookup order is the common table first, then the keyboard/mouse or gamepad table chosen
        // by the flag, so a name found in common wins on both devices; empty or "-" returns null
        // without any lookup.
        if (string.IsNullOrEmpty(bindingString) || bindingString == "-")
            return null;

        // 1. 통합 아이콘에서 먼저 검색 (SerializableDictionary)
        if (commonIconDictionary.TryGetValue(bindingString, out var sprite))
            return sprite;

        // 2. 현재 입력 장치에 맞는 아이콘 검색 (SerializableDictionary)
        var iconDict = isGamepad ? gamepadIconDictionary : keyboardIconDictionary;
        if (iconDict.TryGetValue(bindingString, out sprite))
            return sprite;

        return null;
    }

    [Header("통합 아이콘")] 
    public SerializableDictionary<string, Sprite> commonIconDictionary = new();

    [Header("키보드 & 마우스 아이콘")] 
    public SerializableDictionary<string, Sprite> keyboardIconDictionary = new();

    [Header("게임패드 아이콘")] 
    public SerializableDictionary<string, Sprite> gamepadIconDictionary = new();
}
