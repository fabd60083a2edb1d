/*
 * Serializable per-line settings for a dialogue clip, plus a runtime context from which the
 * localization keys for its speaker name and line are built. SetContext must run first: until then
 * the clip index is -1, so GetName and GetDialogue return empty strings and GetCalculatedDuration
 * returns 0. The context fields are not serialized, so the owning clip sets them again each time
 * it builds its playable.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public enum DialogueType
{
    TopFixed,
    BottomBackground,
    BottomFixed,
    Main,
    Bubble,
}

[System.Serializable]
public class DialogueData
{
	public string SpeakerID;
	public float Duration = 0;
	public Sprite Sprite;
	public Color SpriteColor = Color.white;
	public Color BackgroundColor = Color.white;
	public DialogueType DialogueType;
	public bool RightPortrait = true;
	public bool StopOnComplete = false;
	public bool TailVerticalFlip = false;
    public bool HasNextClipImmediately = false;
    public Vector2 PositionOffset = Vector2.zero;

    // Timeline 정보를 저장하여 Localization 키를 동적으로 생성
    [System.NonSerialized] private string _timelineName;
    [System.NonSerialized] private string _trackName;
    [System.NonSerialized] private int _clipIndex = -1;

    /// <summary>
    /// Timeline, Track, Clip 정보를 설정하여 키를 동적으로 생성할 수 있도록 함
    /// </summary>
    public void SetContext(string timelineName, string trackName, int clipIndex)
    {
        _timelineName = timelineName;
        _trackName = trackName;
        _clipIndex = clipIndex;
    }

	public string GetName()
    {
        if (_clipIndex < 0)
        {
            return string.Empty;
        }
        
        // 동적으로 키 생성
        string key = $"DLG_{_timelineName}_{_trackName}_{_clipIndex}_NAME";
        var db = LocalizationSettings.StringDatabase;
        return db.GetLocalizedString("DialogueTable", key);
    }

    public string GetDialogue()
    {
        if (_clipIndex < 0)
        {
            return string.Empty;
        }
        
        // 동적으로 키 생성
        string key = $"DLG_{_timelineName}_{_trackName}_{_clipIndex}_DIALOGUE";
        var db = LocalizationSettings.StringDatabase;
        return db.GetLocalizedString("DialogueTable", key);
    }

    public float GetCalculatedDuration()
    {
        string text = GetDialogue();
        if (string.IsNullOrEmpty(text)) return 0f;
        
        // 글자당 0.1초 기준
        return text.Length * 0.1f;
    }
}
