/*
 * Asset holding the list of selectable resolutions, each with a display label and a pixel width
 * and height.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Scr_ScreenResolution", menuName = "ScriptableObj/UI/Scr_ScreenResolution")]
public class ScreenResolution : ScriptableObject
{
    [Header("지원 해상도 리스트")]
    public ResolutionOption[] resolutions;
}

[System.Serializable]
public class ResolutionOption
{
    public string label;
    public int width;
    public int height;
}
