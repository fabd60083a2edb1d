/*
 * Drives one dialogue box built from Febucci text animators: InitializeDialogue fills the
 * portrait, name and line and hands the line to the typewriter, and a coroutine then animates both
 * texts every frame. The fullText field is the shared state: while it is non-empty a new line is
 * ignored, Skip can show the whole line, and IsTypingComplete defers to the typewriter. Open
 * attaches the marker listener that forwards typewriter events to the dialogue manager; Close and
 * Reset detach it and clear fullText.
 */
using System.Collections;
using Febucci.UI;
using Febucci.UI.Core;
using Febucci.UI.Core.Parsing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialgoueMainTextBox : MonoBehaviour
{
    [SerializeField] TextAnimator_TMP NameText;
    [SerializeField] TextAnimator_TMP DialogueText;
    [SerializeField] TypewriterCore TypewriterCore;
    [SerializeField] Image Portrait;

    string fullText = "";
    string currentName = "";

    public int TypewriterSpeed { get; set; } = 1;

    public void InitializeDialogue(DialogueData data)
    {
        // A box already holding a line keeps it, and only Close or Reset, which clear fullText,
        // let a new line in.
        if (this.fullText != "")
        {
            return;
        }
        this.gameObject.SetActive(true);
        if (data.Sprite != null)
        {
            Portrait.gameObject.SetActive(true);
            this.Portrait.sprite = data.Sprite;
        }
        else
        {
            Portrait.gameObject.SetActive(false);
        }
        fullText = data.GetDialogue();

        NameText.SetText(data.GetName());
        TypewriterCore.ShowText(data.GetDialogue());
        
        // Stopping first keeps a single animation loop running when the box is initialized again.
        StopAllCoroutines();
        StartCoroutine(LoopTypewriter());
    }

    public void Open()
    {
        // Removing first keeps the listener single when Open runs again before Close.
        TypewriterCore.onMessage.RemoveListener(OnTypewriterMessage);
        TypewriterCore.onMessage.AddListener(OnTypewriterMessage);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        TypewriterCore.onMessage.RemoveListener(OnTypewriterMessage);
        gameObject.SetActive(false);
        this.Portrait.sprite = null;
        this.fullText = "";
        StopAllCoroutines();
    }

    public void Skip()
    {
        if (fullText != "")
        {
            // Puts the whole stored line on the animator and animates it once, so it appears this
            // frame.
            DialogueText.SetText(fullText);
            DialogueText.Animate(Time.deltaTime);
        }
    }
    public void Reset()
    {
        this.fullText = "";
        TypewriterCore.onMessage.RemoveListener(OnTypewriterMessage);
        gameObject.SetActive(false);
        StopAllCoroutines();
    }
    public bool IsTypingComplete()
    {
        if (string.IsNullOrEmpty(this.fullText))
        {
            return true;
        }
        return !TypewriterCore.isShowingText;
    }
    /// <summary>
    /// Advances both animators by the frame delta every frame and never ends by itself, so
    /// StopAllCoroutines is what stops it.
    /// </summary>
    IEnumerator LoopTypewriter()
    {
        while (true)
        {
            NameText.Animate(Time.deltaTime);
            DialogueText.Animate(Time.deltaTime);
            yield return null;
        }
    }

    void OnTypewriterMessage(EventMarker eventMarker)
    {
        // Marker names other than these two are ignored.
        switch (eventMarker.name)
        {
            case "waitinput":
                {
                    GameManager.Instance.DialogueManager.StopDialogue();
                    break;
                }
            case "restart":
                {
                    GameManager.Instance.DialogueManager.ResetDialogue();
                    break;
                }
        }
    }
}
