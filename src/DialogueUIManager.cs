/*
 * Shows dialogue either in the single main text box or in speech bubbles, with one bubble per
 * speaker at a time. Bubbles come from three pools, chosen by whether the data has a sprite and
 * which side its portrait is on, and Start fills each pool with initialPoolSize inactive
 * instances. RequestBubble reuses a speaker's active bubble or takes one from a pool. It ties the
 * bubble to the speaker's timeline provider and gives it the next sorting order and stencil ID.
 * ReturnBubble hides a bubble and puts it back in its pool. Skip, Stop and IsAllTypingComplete
 * apply to the main box and every active bubble.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueUIManager : MonoBehaviour
{
    [SerializeField] private int initialPoolSize = 3;

    [Header("Settings")]
    [SerializeField] private DialogueTextBubble rightBubblePrefab;
    [SerializeField] private DialogueTextBubble leftBubblePrefab;
    [SerializeField] private DialogueTextBubble middleBubblePrefab;
    [SerializeField] private DialgoueMainTextBox dialgoueMainTextBox;
    [SerializeField] private Transform bubbleParent;

    private readonly Queue<DialogueTextBubble> rightBubblePool = new();
    private readonly Queue<DialogueTextBubble> leftBubblePool = new();
    private readonly Queue<DialogueTextBubble> middleBubblePool = new();
    /// <summary>
    /// Keyed by SpeakerID, so a speaker has at most one active bubble.
    /// </summary>
    private readonly Dictionary<string, DialogueTextBubble> activeBubbles = new();

    /// <summary>
    /// Cycles through 1 to 255 so that bubbles created one after another get different stencil
    /// references.
    /// </summary>
    private int nextStencilID = 1;

    /// <summary>
    /// Increases on every request, so the most recently shown or updated bubble draws above the
    /// others.
    /// </summary>
    private int nextSortingOrder = -100;

    private const int maxStencilID = 255;

    private void Start()
    {
        InitializePool();
    }

    private void InitializePool()
    {
        for (int i = 0; i < initialPoolSize; i++)
        {
            if (rightBubblePrefab != null)
            {
                DialogueTextBubble newBubble = Instantiate(rightBubblePrefab, bubbleParent);
                newBubble.name = $"RightBubble_{i}";
                newBubble.gameObject.SetActive(false);
                rightBubblePool.Enqueue(newBubble);
            }

            if (leftBubblePrefab != null)
            {
                DialogueTextBubble newBubble = Instantiate(leftBubblePrefab, bubbleParent);
                newBubble.name = $"LeftBubble_{i}";
                newBubble.gameObject.SetActive(false);
                leftBubblePool.Enqueue(newBubble);
            }

            if (middleBubblePrefab != null)
            {
                DialogueTextBubble newBubble = Instantiate(middleBubblePrefab, bubbleParent);
                newBubble.name = $"MiddleBubble_{i}";
                newBubble.gameObject.SetActive(false);
                middleBubblePool.Enqueue(newBubble);
            }
        }
    }

    public void Show(DialogueData data)
    {
        switch (data.DialogueType)
        {
            case DialogueType.Main:
            {
                dialgoueMainTextBox.InitializeDialogue(data);
                dialgoueMainTextBox.Open();
            }
            break;
            case DialogueType.Bubble:
            {
                RequestBubble(data);
            }
            break;
        }
    }

    public void Skip()
    {
        dialgoueMainTextBox.Skip();

        foreach (var kvp in activeBubbles)
        {
            kvp.Value.Skip();
        }
    }

    public void Stop()
    {
        foreach (var kvp in activeBubbles)
        {
            kvp.Value.Stop();
        }
    }

    public void End(DialogueData data)
    {
        dialgoueMainTextBox.Close();

        // A bubble that runs straight into the same speaker's next clip is left open. Reset
        // returns the bubble in every case.
        if (data.HasNextClipImmediately == false)
            ReturnBubble(data);
    }

    public void Reset(DialogueData data)
    {
        dialgoueMainTextBox.Reset();
        ReturnBubble(data);
    }

    public bool IsAllTypingComplete()
    {
        if (dialgoueMainTextBox.IsTypingComplete() == false)
            return false;

        foreach (var kvp in activeBubbles)
        {
            if (kvp.Value.IsTypingComplete() == false)
                return false;
        }

        return true;
    }

    private DialogueTextBubble RequestBubble(DialogueData data)
    {
        string key = data.SpeakerID;
        // If the speaker already has a bubble, it is reused with the new content, keeps its target
        // and moves to the front. It gets no new stencil ID.
        if (activeBubbles.ContainsKey(key))
        {
            var activeBubble = activeBubbles[key];
            activeBubble.Show(data, activeBubble.TargetToTrack);
            activeBubble.SetSortingOrder(nextSortingOrder++);
            return activeBubble;
        }

        // Data with no sprite goes to the middle pool; otherwise RightPortrait picks the right or
        // left pool. ReturnBubble uses the same rule, so the two must change together.
        bool isMiddle = data.Sprite == null;
        var pool = isMiddle ? middleBubblePool : (data.RightPortrait ? rightBubblePool : leftBubblePool);
        var prefab = isMiddle ? middleBubblePrefab : (data.RightPortrait ? rightBubblePrefab : leftBubblePrefab);

        // An empty pool grows by one new instance, which is taken out again straight away.
        if (pool.Count == 0)
        {
            var newBubble = Instantiate(prefab, bubbleParent);
            pool.Enqueue(newBubble);
        }

        var bubble = pool.Dequeue();

        // The bubble follows the speaker's provider transform. Without a provider, the bubble goes
        // back to its pool and null is returned, so nothing is shown.
        Singleton<GameManager>.Instance.DataManager.GetTimelineProvider(key, out TimelineBindingProvider provider);
        if (provider != null)
        {
            bubble.gameObject.SetActive(true);
            bubble.SetSortingOrder(nextSortingOrder++);
            bubble.Show(data, provider.transform);
            int currentStencilID = nextStencilID;
            nextStencilID++;
            // After 255 the counter wraps to 1 and skips 0. For example, the 256th new bubble gets
            // ID 1 again.
            if (nextStencilID > maxStencilID)
                nextStencilID = 1;

            bubble.SetStencilID(currentStencilID);
            activeBubbles.Add(key, bubble);
            return bubble;
        }

        pool.Enqueue(bubble);
        return null;
    }

    private void ReturnBubble(DialogueData data)
    {
        string key = data.SpeakerID;

        if (activeBubbles.TryGetValue(key, out var bubble))
        {
            // Hide only starts the fade, yet the bubble is back in the pool at once. A new request
            // can take it mid-fade, and Show's DOKill then cancels the pending deactivation.
            bubble.Hide();
            activeBubbles.Remove(key);

            bool isMiddle = data.Sprite == null;
            var pool = isMiddle ? middleBubblePool : (data.RightPortrait ? rightBubblePool : leftBubblePool);
            pool.Enqueue(bubble);
        }
    }
}
