/*
 * Runs one dialogue line on a timeline: when playback enters the clip it asks the dialogue manager
 * to show the line, and near the clip's end it either ends the line or, when StopOnComplete is
 * set, pauses the director and stops the dialogue UI until OnInput. IsEnd marks a finished line
 * and isStop a paused one, and both gate the callbacks so each action happens once. The manager's
 * OnDialogueStopped event is subscribed when the line is shown and removed by ResetDialogue and
 * EndDialogue.
 */
using UnityEngine;
using UnityEngine.Playables;

public class DialogueClipBehaviour : PlayableBehaviour
{
    public DialogueData DialogueData;
    
    PlayableDirector director;
    DialogueManager dialogueManager;

    bool isStop = false;
    bool isWaitingForTypingComplete = false;

    public bool IsEnd { get; set; } = false;
    public float StartTime { get; set; }
    public float EndTime { get; set; }

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        base.OnBehaviourPlay(playable, info);
        // The director comes from the graph's resolver; every later Pause, Play and time change
        // goes through it.
        director = playable.GetGraph().GetResolver() as PlayableDirector;
        this.dialogueManager = GameManager.Instance.DialogueManager;
        if (!IsEnd)
        {
            // The line is shown only while the director's time lies inside this clip, and the
            // manager's check keeps one clip from being shown twice.
            if(StartTime <= director.time && EndTime > director.time)
            {
                if (!this.dialogueManager.HasDialogueClip(this))
                {
                    GameManager.Instance.DialogueManager.ShowDialogue(this);
                    // A "waitinput" in the line stops the timeline here until input.
                    this.dialogueManager.OnDialogueStopped += OnComplete;
                }
            }
        }
    }
    
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (IsEnd)
        {
            return;
        }
        if(!this.dialogueManager.HasDialogueClip(this))
        {
            return;
        }
        base.ProcessFrame(playable, info, playerData);

        // Both values are in the clip's local time; for example a 3 second clip with
        // fixedDeltaTime 0.02 and Speed 2 triggers once elapsed reaches 2.96.
        float elapsedTime = (float)playable.GetTime();
        float clipDuration = (float)playable.GetDuration();

        // Completion fires one speed-scaled fixed step before the clip's end, so it usually triggers
        // before the clip is left. The isStop flag keeps the pause from repeating.
        if (elapsedTime >= clipDuration - Time.fixedDeltaTime * this.dialogueManager.Speed && !this.isStop)
        {
            if (DialogueData.StopOnComplete)
            {
                this.isStop = true;
                director.Pause();
                this.dialogueManager.DialogueUIManager.Stop();
            }
            else
            {
                // Without StopOnComplete the manager ends the line as soon as the threshold is
                // reached.
                this.dialogueManager.EndDialogue(this);
            }
        }
    }
    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        base.OnBehaviourPause(playable, info);
        if (IsEnd || this.isStop || this.dialogueManager == null || !this.dialogueManager.HasDialogueClip(this))
        {
            return;
        }
        // Covers frames long enough to leave the clip before ProcessFrame saw its tail.
        if (info.effectivePlayState == PlayState.Paused && playable.GetTime() + info.deltaTime >= playable.GetDuration())
        {
            if (DialogueData.StopOnComplete)
            {
                this.isStop = true;
                director.Pause();
                this.dialogueManager.DialogueUIManager.Stop();
            }
            else
            {
                this.dialogueManager.EndDialogue(this);
            }
        }
    }
    /// <summary>
    /// Returns false and lets the director play when the line is already paused or does not pause
    /// on completion; otherwise pauses it once and returns true.
    /// </summary>
    bool StopOnComplete()
    {
        if (isStop || !DialogueData.StopOnComplete)
        {
            director.Play();
            return false;
        }
        else
        {
            isStop = true;
            director.Pause();
            this.dialogueManager.DialogueUIManager.Stop();
            return true;
        }
    }
    void OnComplete()
    {
        // When no pause is taken the line ends right away.
        if (!this.StopOnComplete())
        {
            this.dialogueManager.EndDialogue(this);
        }
    }
    public void OnInput()
    {
        // Input matters only for lines that pause on completion: input while text is still typing
        // skips to the full line and pauses.
        if(DialogueData.StopOnComplete)
        {
            if (!this.dialogueManager.DialogueUIManager.IsAllTypingComplete())
            {
                this.dialogueManager.DialogueUIManager.Skip();
                this.isStop = true;
                director.Pause();
                this.dialogueManager.DialogueUIManager.Stop();
            }
            else if(this.isStop)
            {
                // Input after the pause moves playback to this clip's end time before resuming and
                // ending the line.
                director.time = EndTime;
                director.Play();
                this.dialogueManager.EndDialogue(this);
            }
        }
    }
    public void ResetDialogue()
    {
        // The null check covers a reset that comes before OnBehaviourPlay set the manager.
        if (this.dialogueManager != null) this.dialogueManager.OnDialogueStopped -= OnComplete;
        this.IsEnd = false;
        this.isStop = false;
        this.isWaitingForTypingComplete = false;
    }
    public void EndDialogue()
    {
        this.dialogueManager.OnDialogueStopped -= OnComplete;
        // IsEnd makes OnBehaviourPlay, ProcessFrame and OnBehaviourPause skip this clip until
        // ResetDialogue clears it.
        this.IsEnd = true;
        this.isStop = false;
        this.isWaitingForTypingComplete = false;
    }
}
