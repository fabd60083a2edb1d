/*
 * Keeps a stack of active dialogue clips for each speaker and passes show, end and reset calls on
 * to the DialogueUIManager. ShowDialogue pushes a clip and shows its data. EndDialogue pops a clip
 * only while it is on top of its speaker's stack. ResetDialogue empties every stack, resets each
 * clip and its UI, then clears the table. Initialize hooks ResetDialogue to the scene manager's
 * before-scene-change event, and Release unhooks it, so the two calls must be paired. Input
 * reaches only the top clip of each speaker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DialogueManager
{
    private CustomCoroutine runner = new CustomCoroutine();

    public float Speed { get; set; } = 1;

    /// <summary>
    /// Keyed by SpeakerID. A speaker's newest clip sits on top, and older clips of that speaker
    /// wait beneath it until the newer one is popped.
    /// </summary>
    private Dictionary<string, Stack<DialogueClipBehaviour>> dialogueClips = new();
    public DialogueUIManager DialogueUIManager;

    public Action OnDialogueStopped { get; set; }
    public Action OnDialogueRestarted { get; set; }

    public void Initialize(GameManager gameManager)
    {
        gameManager.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
    }

    public void Release(GameManager gameManager)
    {
        gameManager.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnBeforeSceneChanged);
    }

    public void ShowDialogue(DialogueClipBehaviour behaviour)
    {
        // Outside play mode nothing is pushed or shown, so the stacks only ever hold clips from a
        // running game.
        if (Application.isPlaying == false)
            return;

        string speakId = behaviour.DialogueData.SpeakerID;

        if (dialogueClips.ContainsKey(speakId) == false)
            dialogueClips[behaviour.DialogueData.SpeakerID] = new Stack<DialogueClipBehaviour>();

        dialogueClips[speakId].Push(behaviour);

        DialogueUIManager.Show(behaviour.DialogueData);
    }

    public void EndDialogue(DialogueClipBehaviour behaviour)
    {
        // Only the speaker's top clip ends; a clip under a newer one ends once it is on top again.
        if (dialogueClips.TryGetValue(behaviour.DialogueData.SpeakerID, out var stack) && stack.Count > 0 && stack.Peek() == behaviour)
        {
            DialogueClipBehaviour topBehaviour = stack.Pop();
            topBehaviour.EndDialogue();
            DialogueUIManager.End(topBehaviour.DialogueData);
        }
    }

    private void OnBeforeSceneChanged(SceneRoot root)
    {
        Debug.Log("OnBeforeSceneChanged");
        ResetDialogue();
    }

    public void ResetDialogue()
    {
        foreach (var pair in dialogueClips)
        {
            int count = pair.Value.Count;
            // Count is read once because Pop shrinks the stack while the loop runs. Checking Count
            // on every pass would stop halfway, for example after 2 of 4 clips.
            for (int i = 0; i < count; i++)
            {
                DialogueClipBehaviour behaviour = pair.Value.Pop();
                behaviour.ResetDialogue();
                DialogueUIManager.Reset(behaviour.DialogueData);
            }
        }

        dialogueClips.Clear();
        // Listeners get the same stop event that StopDialogue raises, after all clips are gone.
        OnDialogueStopped?.Invoke();
    }

    public void StopDialogue()
    {
        OnDialogueStopped?.Invoke();
    }

    public void OnInput()
    {
        foreach (var pair in dialogueClips)
        {
            if (pair.Value.Count == 0)
                continue;

            Stack<DialogueClipBehaviour> stack = pair.Value;
            DialogueClipBehaviour behaviour = stack.Peek();
            behaviour.OnInput();
        }
    }

    public bool HasDialogueClip(DialogueClipBehaviour behaviour)
    {
        return dialogueClips.TryGetValue(behaviour.DialogueData.SpeakerID, out var stack)
               && stack.Contains(behaviour);
    }
}
