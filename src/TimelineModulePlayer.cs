/*
 * Drives a PlayableDirector cutscene. Play starts PlayRoutine, which switches the game's play
 * mode, waits out scene loading and binds tracks to providers from DataManager. It then either
 * plays from startTime or, if the timeline is already marked played, skips straight to completion.
 * Completion, reached through Skip or TriggerCompletion, runs OnComplete: it notifies every
 * registered listener, restores game mode, saves the played flag in once mode and stops the
 * director. A held skip input is timed in FixedUpdate, game pause events pause and resume the
 * director, and the director's own pause and play callbacks are forwarded to listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Behaviour = UnityEngine.Behaviour;

public sealed class TimelineModulePlayer : BaseTimelinePlayer
{
    [FoldoutGroup("설정")]
    [SerializeField] private PlayMode playMode = PlayMode.InGameCutSceneMode;
    [FoldoutGroup("설정")]
    [SerializeField] private bool CanSkip = true;
    [FoldoutGroup("설정")]
    [SerializeField] public bool FakeCutScene = false;
    [FoldoutGroup("설정")]
    [SerializeField] private bool IsOnece = false;
    [FoldoutGroup("설정")]
    [SerializeField] private bool IsAutoPlay = false;
    [FoldoutGroup("설정")]
    public Transform StartPoint;
    [FoldoutGroup("설정")]
    [SerializeField] private float startTime = 0f;
    
    [FoldoutGroup("래퍼런스")]
    [SerializeField] private List<Transform> FollowPoints = new();
    [FoldoutGroup("래퍼런스")]
    [SerializeField] private TimelineInGameBindingData timelineInGameBindingData;
    
    [FoldoutGroup("이벤트")]
    public UnityEvent OnTimelineStartEvent;
    [FoldoutGroup("이벤트")]
    public UnityEvent OnTimelineCompleteEvent;
    [FoldoutGroup("이벤트")]
    public UnityEvent OnTimelineIsPlayedEvent;

    private PlayableDirector director;
    private TimelineAsset nowTimelineAsset;
    /// <summary>
    /// Seconds the skip input has been held during the current press; it is cleared when the press
    /// is released.
    /// </summary>
    private float keyHoldTimer = 0f;
    /// <summary>
    /// Blocks repeated skips while the input stays held, and makes OnNotify drop signals that are
    /// not marked IgnoreSkip. It is cleared when a new play begins.
    /// </summary>
    private bool hasSkipped = false;
    private bool pressedSkip = false;
    /// <summary>
    /// Loaded from the save in Start, set when playback begins and cleared in OnComplete. While it
    /// is true, a new PlayRoutine skips instead of playing.
    /// </summary>
    private bool isPlayed = false;
    /// <summary>
    /// True while PlayRoutine runs, so Play cannot start a second routine.
    /// </summary>
    private bool isStarted = false;
    private float startTimeBuffer = 0f; // 시그널 씹히는 현상때문에 넣음
    private bool isCompletionTriggered = false;
    /// <summary>
    /// Records that the pause menu paused the director, so unpausing resumes only that pause.
    /// </summary>
    private bool wasPausedByGame = false;
    public override Transform TimelineStartPoint => StartPoint;
    /// <summary>
    /// Listeners registered by SettingInGameBindingData during the current run. The dictionary is
    /// rebuilt on each PlayRoutine and walked for stop, pause, resume and complete.
    /// </summary>
    public override Dictionary<ITimelineListener, TimelineInGameBindingSettingData> InGameBindingSettingDatas { get; } = new();
    private const float SkipMaxTime = 1.5f;

    /// <summary>
    /// The stored speed, applied to the graph after Play and reset to 1 in OnComplete so the next
    /// run starts at normal speed.
    /// </summary>
    private float _currentSpeed = 1f;

    private void Awake()
    {
        director = GetComponent<PlayableDirector>();
    }

    private void OnEnable()
    {
        if (director != null)
        {
            director.played += OnTimelinePlayed;
            director.paused += OnTimelinePause;
            director.stopped += OnTimelineStopped;
        }
        
        // Removing the handler before adding it keeps a single subscription when both OnEnable and
        // Start run.
        if (Singleton<GameManager>.Instance != null)
        {
            if (Singleton<GameManager>.Instance.UIManager?.PauseInputManager != null)
            {
                Singleton<GameManager>.Instance.UIManager.PauseInputManager.OnPauseStateChanged -= OnPauseStateChanged;
                Singleton<GameManager>.Instance.UIManager.PauseInputManager.OnPauseStateChanged += OnPauseStateChanged;
            }
        }
    }

    private void OnDisable()
    {
        if (director != null)
        {
            director.played -= OnTimelinePlayed;
            director.paused -= OnTimelinePause;
            director.stopped -= OnTimelineStopped;
        }

        if (Singleton<GameManager>.Instance != null)
        {
            if (Singleton<GameManager>.Instance.UIManager?.PauseInputManager != null)
            {
                Singleton<GameManager>.Instance.UIManager.PauseInputManager.OnPauseStateChanged -= OnPauseStateChanged;
            }
        }
    }

    private void Start()
    {
        // The saved value is used only when it is a bool; a missing or differently typed entry
        // leaves isPlayed false.
        var vT = Singleton<GameManager>.Instance.DataManager.LoadInGameDataPartial(SaveKey("IsPlayed"));
        if (vT != null && vT.TryGetValue(SaveKey("IsPlayed"), out object raw))
        {
            if (raw is bool onece)
            {
                isPlayed = onece;
                if (isPlayed)
                {
                    OnTimelineIsPlayedEvent?.Invoke();
                }
            }
        }

        // Repeats the OnEnable subscription so the handler is attached even if the pause manager
        // was unavailable at that point.
        if (Singleton<GameManager>.Instance != null)
        {
            if (Singleton<GameManager>.Instance.UIManager?.PauseInputManager != null)
            {
                Singleton<GameManager>.Instance.UIManager.PauseInputManager.OnPauseStateChanged -= OnPauseStateChanged;
                Singleton<GameManager>.Instance.UIManager.PauseInputManager.OnPauseStateChanged += OnPauseStateChanged;
            }
        }

        // Auto play does not run for a timeline already saved as played; that case raised
        // OnTimelineIsPlayedEvent above instead.
        if (gameObject.activeInHierarchy && IsAutoPlay && !isPlayed)
        {
            Play();
        }
    }

    private void FixedUpdate()
    {
        CheckSkip();
    }

    public override void HandleCancelSkip(bool skip)
    {
        // With CanSkip off, both press and release are ignored. Releasing resets the timer, so the
        // hold must be unbroken.
        if(CanSkip == false) return;
        if(skip == false) keyHoldTimer = 0;
        pressedSkip = skip;
        Singleton<GameManager>.Instance.SceneTranslationManager.SceneTranslationUI.ResetCutSceneSkipImg();
    }
    
    public override void HandleSubmitSkip()
    {
        Singleton<GameManager>.Instance.DialogueManager.OnInput();
    }
    
    private void CheckSkip()
    {
        if(pressedSkip == false) return;
        // Called from FixedUpdate, where Time.deltaTime equals the fixed step. With 0.02 s steps,
        // the timer passes 1.5 after roughly 76 steps, and the next step skips, only once.
        if (keyHoldTimer > SkipMaxTime)
        {
            if (hasSkipped == false)
            {
                Singleton<GameManager>.Instance.SceneTranslationManager.SceneTranslationUI.ResetCutSceneSkipImg();
                hasSkipped = true;
                Skip();
            }
        }
        else
        {
            keyHoldTimer += Time.deltaTime;
            Singleton<GameManager>.Instance.SceneTranslationManager.SceneTranslationUI.StartCutSceneSkip(keyHoldTimer,SkipMaxTime);
        }
    }
        
    private void OnTimelinePlayed(PlayableDirector playableDirector)
    {
        // isPlayed is set before director.Play in PlayRoutine, so only plays belonging to a
        // started run reach the resume check.
        if (isPlayed == false) return;
        // A play inside the timeline resumes it (after a game pause or a dialogue's stop).
        if (playableDirector.time > 0 && playableDirector.time < playableDirector.duration - 0.01666666f)
        {
            OnResume();
        }
    }

    private void OnTimelineStopped(PlayableDirector playableDirector)
    {
        foreach (var bindingData in InGameBindingSettingDatas)
        {
            // Runs on the director's stopped event; OnComplete ends with director.Stop.
            bindingData.Key.OnTimelineStop(this);
        }
    }
    
    private void OnTimelinePause(PlayableDirector playableDirector)
    {
        double playableDirectorTime = playableDirector.time;
        double allTime = playableDirector.duration;
        // Only a pause inside the timeline tells the listeners, not one at its start or end.
        if (playableDirectorTime > 0 && playableDirectorTime < allTime - 0.01666666f)
        {
            OnPause();
        }
    }

    [InspectorButton("Play","타임라인 실행")]
    public override void Play()
    {
        if (isStarted == false)
        {
            StartCoroutine(PlayRoutine());
        }
    }

    public IEnumerator PlayRoutine()
    {
        // Set first, so Play calls made during the waits below do nothing.
        isStarted = true;
        Singleton<GameManager>.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode = playMode;
        Singleton<GameManager>.Instance.PlayModeSetting(playMode);
        // Waits one frame at a time until scene loading ends, and only then raises the start event
        // and binds.
        while (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            yield return null;
        }
        
        OnTimelineStartEvent?.Invoke();
        // 타임라인 바인딩설정추가
        yield return InGameBindingSetting();
        // A timeline already marked played, either from the save or by a run that has not
        // completed, goes straight to completion instead of replaying.
        if (isPlayed)
        {
            Skip();
        }
        else
        {
            hasSkipped = false;
            isPlayed = true;
            isCompletionTriggered = false;
            // Each follow point is reparented under the player and placed at its origin, so it
            // moves with the player during the cutscene.
            foreach (Transform followPoint in FollowPoints)
            {
                followPoint.SetParent(Singleton<GameManager>.Instance.PlayerStateMachine.transform);
                followPoint.localPosition = Vector3.zero;
            }
            
            director.time = startTime;
            // The graph is rebuilt after the time is moved and before Play, so the bindings set in
            // InGameBindingSetting are used. The stored speed is then applied to the new graph.
            director.RebuildGraph();
            director.Play();
            SetPlaybackSpeed(_currentSpeed);
        
            if (playMode != PlayMode.InGameCutSceneMode)
            {
                Singleton<GameManager>.Instance.InputManager.EnableDialogueControls(this);
            }    
        }
        isStarted = false;
        // OnNotify ignores signals until one fixed step after this time. With fixedDeltaTime 0.02
        // and this set at 10.00, signals arriving before 10.02 are dropped.
        startTimeBuffer = Time.time;
    }
    
    private IEnumerator InGameBindingSetting()
    {
        nowTimelineAsset = (TimelineAsset)director.playableAsset;
        // Cleared on each run, so listeners from an earlier run are not notified again.
        InGameBindingSettingDatas.Clear();
        // The player provider is awaited only on a first play in in-game cutscene mode; when the
        // timeline is already played, the routine goes on to Skip.
        if (playMode == PlayMode.InGameCutSceneMode && isPlayed == false)
        {
            // 플레이어 바인딩.
            Singleton<GameManager>.Instance.DataManager.GetTimelineProvider("Player", out TimelineBindingProvider listener);
            yield return listener.Listener.OnTimelineStart(this);
        }
        foreach (TrackAsset outputTrack in nowTimelineAsset.GetOutputTracks())
        {
            if (timelineInGameBindingData.BindingDatas.TryGetValue(outputTrack, out TimelineBindingData playerData))
            {
                GenericBinding(playerData, outputTrack);
            }
        }
    }
    
    public override void Skip()
    {
        if (!isPlayed && !isStarted) return;
        
        // The time is moved to the end, and clearing the guard lets TriggerCompletion run
        // OnComplete even if a completion was already flagged.
        isCompletionTriggered = false;
        director.time = director.duration;
        TriggerCompletion();
    }
    
    private void GenericBinding(TimelineBindingData playerData, TrackAsset track)
    {
        if (Singleton<GameManager>.Instance.DataManager.GetTimelineProvider(playerData.ListenerName, out TimelineBindingProvider listener))
        {
            if (listener.Bindings.TryGetValue(playerData.BindingName, out Object value))
            {
                // Behaviours are enabled before binding, so the bound component is active while
                // the track drives it.
                if (value is Behaviour behaviour)
                {
                    behaviour.enabled = true;
                }
                director.SetGenericBinding(track, value);
            }

            // Providers marked WithOutListener only supply the bound object. Others are registered
            // and started without waiting on the result, unlike the player provider.
            if (!listener.WithOutListener)
            {
                SettingInGameBindingData(listener.Listener, playerData);
                listener.Listener.OnTimelineStart(this);
            }
        }
    }
    
    public override void SetPlaybackSpeed(float speed)
    {
        // Clamped to at least 0.1: a request of 0 becomes 0.1, while 2 stays 2. Before the graph
        // exists, only the stored value changes, and PlayRoutine applies it after Play.
        _currentSpeed = Mathf.Max(0.1f, speed);
        if(director != null)
        {
            if (director.playableGraph.IsValid())
            {
                director.playableGraph.GetRootPlayable(0).SetSpeed(_currentSpeed);
            }
        }
        Singleton<GameManager>.Instance.DialogueManager.Speed = _currentSpeed;
    }
    
    public override float GetPlaybackSpeed()
    {
        return _currentSpeed;
    }

    public void ForceResetAllDialogues()
    {
        Singleton<GameManager>.Instance?.DialogueManager.DialogueUIManager.Skip();
    }
    
    private void OnResume()
    {
        foreach (var bindingData in InGameBindingSettingDatas)
        {
            bindingData.Key.OnTimelineResume(this);
        }
    }
    
    private void OnPause()
    {
        foreach (var bindingData in InGameBindingSettingDatas)
        {
            bindingData.Key.OnTimelinePause(this);
        }
    }

    
    public override void TriggerCompletion()
    {
        // A second call is ignored until OnComplete clears the flag.
        if (isCompletionTriggered) return;
        isCompletionTriggered = true;
        
        OnComplete();
    }

    private void OnComplete()
    {
        // Does nothing when no run is played or starting.
        if (!isPlayed && !isStarted) return;
        ForceResetAllDialogues();
        isPlayed = false;
        _currentSpeed = 1f;
        isCompletionTriggered = false;
        
        // Mirrors the player binding that InGameBindingSetting makes in in-game cutscene mode.
        if (playMode == PlayMode.InGameCutSceneMode)
        {
            Singleton<GameManager>.Instance.DataManager.GetTimelineProvider("Player", out TimelineBindingProvider listener);
            listener.Listener.OnTimelineComplete(this);
        }
        
        foreach (var bindingData in InGameBindingSettingDatas)
        {
            bindingData.Key.OnTimelineComplete(this);
        }
        // A scene root in CutSceneMode keeps that mode; any other mode returns to GameMode.
        if (Singleton<GameManager>.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode != PlayMode.CutSceneMode)
        {
            Singleton<GameManager>.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode = PlayMode.GameMode;
            Singleton<GameManager>.Instance.PlayModeSetting(PlayMode.GameMode);
        }
        
        // Once mode hides the object and saves the flag that Start reads, so later loads raise
        // OnTimelineIsPlayedEvent instead of auto playing.
        if (IsOnece)
        {
            gameObject.SetActive(false);
            Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(new()
            {
                { SaveKey("IsPlayed"), true },
            });
        }

        if (playMode == PlayMode.CutSceneMode || 
            Singleton<GameManager>.Instance.SceneTranslationManager.CurrentSceneRoot.SceneReferenceData ==
               Singleton<GameManager>.Instance.GameSettingManager.FirstGamePlayScene)
        {
            Singleton<BGMManager>.Instance.StopBGM();
        }
        
        Singleton<GameManager>.Instance.InputManager.DisableDialogueControls(this);
        Singleton<GameManager>.Instance.DialogueManager.ResetDialogue();
        OnTimelineCompleteEvent?.Invoke();
        // Stopping comes after every listener and the completion event have been told.
        director.Stop();
    }
    
    public override void SettingInGameBindingData(ITimelineListener listener, TimelineBindingData bindingData, bool force = true)
    {
        // Each listener gets one settings entry per run. Binding names other than the two below
        // only register the listener and run the command callback.
        if (!InGameBindingSettingDatas.ContainsKey(listener))
        {
            InGameBindingSettingDatas.Add(listener,new TimelineInGameBindingSettingData());
        }
        
        switch (bindingData.BindingName)
        {
            case "PhysicalBinding":
                InGameBindingSettingDatas[listener].PhysicalBinding = force;
                break;
            case "RenderAnimationBinding":
                InGameBindingSettingDatas[listener].RenderAnimationBinding = force;
                break;
        }
        
        listener.OnTimelineCommandExecute(this);
    }

    public override void OnNotify(Playable origin, INotification notification, object context)
    {
        if (notification is InGameCommandSignal inGameSignal)
        {
            // After a skip, only commands marked IgnoreSkip still execute.
            if(hasSkipped && inGameSignal.Command.IgnoreSkip == false) return;
            if(startTimeBuffer + Time.fixedDeltaTime > Time.time) return;
            if (inGameSignal.Command != null)
            {
                inGameSignal.Command.Execute<TimelineModulePlayer>(this);
            }
        }
    }
    
    private void OnPauseStateChanged(bool isPaused)
    {
        if (director == null) return;
        
        if (isPaused)
        {
            // Only a playing director is paused. The flag makes unpausing resume only a pause made
            // here and leaves other pauses in place.
            if (director.state == PlayState.Playing)
            {
                director.Pause();
                wasPausedByGame = true; 
            }
        }
        else
        {
            if (wasPausedByGame)
            {
                director.Play();
                wasPausedByGame = false;
            }
        }
    }
}
