/*
 * Chooses one timeline per Play call from a sequence asset, using the player's current reward, a
 * first-play flag and the reward of the last stage already shown. Play picks the asset. A
 * coroutine then binds tracks to registered providers, starts the director, reapplies the stored
 * speed and switches dialogue input and play mode. Completion reaches TriggerCompletion in several
 * ways: a stop event near the end, a skip held for about two seconds, an outside caller, or an
 * optional polling coroutine. isPlaying together with the completion flag lets OnComplete run once
 * per playback. Progress is saved partially whenever a choice changes it, and also through
 * SaveData and LoadData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.Events;

/// <summary>
/// 시퀀스 방식의 트리거 기반 타임라인 시스템 (v4 - 속도 조절 통합)
/// </summary>
public sealed class SequenceTriggerTimelinePlayer : BaseTimelinePlayer
{
    /// <summary>
    /// This mode is applied to the scene root and game manager at each playback start; CutSceneMode
    /// also skips the "Player" provider's start and complete calls.
    /// </summary>
    [FoldoutGroup("설정")]
    [SerializeField] private PlayMode playMode = PlayMode.InGameCutSceneMode;

    /// <summary>
    /// Start calls Play only after saved progress has been loaded, so the choice sees the restored
    /// flag and reward.
    /// </summary>
    [FoldoutGroup("설정")]
    [SerializeField] private bool IsAutoPlay = false;

    /// <summary>
    /// When false, HandleCancelSkip ignores input, so pressedSkip stays false and the hold timer
    /// never runs.
    /// </summary>
    [FoldoutGroup("설정")]
    [SerializeField] bool CanSkip = true;

    /// <summary>
    /// When false, PlayRoutine starts the WatchForCompletion polling coroutine; when true, no
    /// watcher runs.
    /// </summary>
    [FoldoutGroup("설정")]
    [Tooltip("타임라인 완료를 Signal Command로 감지할지 여부 (true 권장)")]
    [SerializeField] private bool UseSignalForCompletion = true;

    [FoldoutGroup("설정")]
    [SerializeField] Transform StartPoint;

    /// <summary>
    /// Start, Play and every progress query check this for null; without it nothing plays and the
    /// queries return 0, 0, -1 or false.
    /// </summary>
    [FoldoutGroup("시퀀스 데이터")]
    [Tooltip("시퀀스 조건 및 Timeline 데이터")]
    [SerializeField] TimelineTriggerSequenceData sequenceData;

    /// <summary>
    /// At each playback start these are reparented under the player state machine and moved to its
    /// local origin.
    /// </summary>
    [FoldoutGroup("래퍼런스")]
    [SerializeField] List<Transform> FollowPoints = new List<Transform>();

    /// <summary>
    /// Maps tracks to a provider key and binding name; when null, no track gets a generic binding
    /// from it.
    /// </summary>
    [FoldoutGroup("래퍼런스")]
    [SerializeField] TimelineInGameBindingData timelineInGameBindingData;

    [FoldoutGroup("이벤트")]
    public UnityEvent OnTimelineCompleteEvent;

    [FoldoutGroup("이벤트")]
    [Tooltip("FirstTimeline 완료 시 호출")]
    public UnityEvent OnFirstTimelineCompleted;

    /// <summary>
    /// Receives the stage's index in Stages, which is -1 if the returned stage is not in that list.
    /// </summary>
    [FoldoutGroup("이벤트")]
    [Tooltip("새로운 단계 달성 시 호출 (단계 인덱스 전달)")]
    public UnityEvent<int> OnNewStageAchieved;

    /// <summary>
    /// Holds only the listeners registered for the current playback; it is cleared at each binding
    /// setup, and every entry receives stop, pause, resume and complete calls.
    /// </summary>
    public override Dictionary<ITimelineListener, TimelineInGameBindingSettingData> InGameBindingSettingDatas { get; } = new Dictionary<ITimelineListener, TimelineInGameBindingSettingData>();

    private PlayableDirector director;
    private TimelineAsset nowTimelineAsset;
    /// <summary>
    /// Seconds the skip input has been held, accumulated by CheckSkip; only a release reported to
    /// HandleCancelSkip sets it back to zero.
    /// </summary>
    private float keyHoldTimer;
    /// <summary>
    /// Makes one long hold cause one Skip; it is cleared again at the next PlayRoutine.
    /// </summary>
    private bool hasSkipped = false;
    private bool pressedSkip = false;
    /// <summary>
    /// TriggerCompletion runs OnComplete only while this is true; PlayRoutine and the played event
    /// set it, and OnComplete clears it.
    /// </summary>
    private bool isPlaying = false;
    private bool hasFirstPlayed = false;

    /// <summary>
    /// Kept across calls and reapplied after the graph is rebuilt, so a speed chosen before Play
    /// still takes effect.
    /// </summary>
    private float _currentSpeed = 1f;
    /// <summary>
    /// Set only when DetermineTimelineByCondition returns FirstTimeline; OnComplete reads it to
    /// fire OnFirstTimelineCompleted.
    /// </summary>
    bool _isPlayingFirstTimeline = false;
    private bool _isCompletionTriggered = false;
    private Coroutine _completionWatcher;
    private float _lastTimelineTime = 0f;
    /// <summary>
    /// Counts consecutive watcher frames in which the director time barely moved; it is reset with
    /// _lastTimelineTime at each playback start.
    /// </summary>
    private int _stuckFrameCount = 0;
    /// <summary>
    /// -1 means no stage has been recorded. Otherwise it holds the RequiredReward of the last stage
    /// played as new. It is saved and restored with hasFirstPlayed.
    /// </summary>
    private int lastKnownReward = -1;

    public override Transform TimelineStartPoint => StartPoint;

    /// <summary>
    /// Awake runs before OnEnable, so the director is found before its events are subscribed; a
    /// PlayableDirector must be on the same GameObject.
    /// </summary>
    private void Awake()
    {
        #region Timeline 관련 초기화

        director = GetComponent<PlayableDirector>();

        #endregion
    }

    private void OnEnable()
    {
        director.played += OnTimelinePlayed;
        director.paused += OnTimelinePause;
        director.stopped += OnTimelineStopped;
    }

    /// <summary>
    /// Stopping the watcher here keeps it from polling a disabled player; the event handlers are
    /// removed so a disabled player gets no director callbacks.
    /// </summary>
    private void OnDisable()
    {
        // 모든 코루틴 정리
        if (_completionWatcher != null)
        {
            StopCoroutine(_completionWatcher);
            _completionWatcher = null;
        }

        // 이벤트 리스너 해제
        director.played -= OnTimelinePlayed;
        director.paused -= OnTimelinePause;
        director.stopped -= OnTimelineStopped;
    }

    private void Start()
    {
        if (sequenceData == null)
        {
            Debug.LogError($"[SequenceTriggerTimelinePlayer] {gameObject.name}에 TimelineTriggerSequenceData가 할당되지 않았습니다.");
            return;
        }

        // Loading may raise OnFirstTimelineCompleted at once if the saved first-play flag is true.
        LoadSequenceProgress();

        if (IsAutoPlay)
            Play();
    }

    private void FixedUpdate()
    {
        // CheckSkip runs at the fixed step, where Time.deltaTime returns the fixed delta, so the
        // hold time follows game time.
        CheckSkip();
    }

    /// <summary>
    /// Only a release clears the timer, so pressing again starts from zero, while repeated press
    /// reports keep adding to it.
    /// </summary>
    public override void HandleCancelSkip(bool skip)
    {
        if (!CanSkip) return;
        if (!skip)
            keyHoldTimer = 0;
        pressedSkip = skip;
    }

    public override void HandleSubmitSkip()
    {
        // A submit is passed to the dialogue manager as input; it does not skip the timeline.
        GameManager.Instance.DialogueManager.OnInput();
    }

    /// <summary>
    /// With a 0.02 s step, the timer passes 2.0 after about 101 steps, and the following step calls
    /// Skip.
    /// </summary>
    void CheckSkip()
    {
        if (!pressedSkip) return;

        if (keyHoldTimer > 2.0f)
        {
            if (hasSkipped) return;

            hasSkipped = true;
            Skip();
        }
        else
        {
            keyHoldTimer += Time.deltaTime;
        }
    }

    void OnTimelinePlayed(PlayableDirector playableDirector)
    {
        // Any play, including a resume, marks the player as playing again.
        isPlaying = true;
        // A play inside the timeline resumes it (after a dialogue's stop).
        if (playableDirector.time > 0 && playableDirector.time < playableDirector.duration - 0.01666666f)
            OnResume();
    }

    void OnTimelinePause(PlayableDirector playableDirector)
    {
        double playableDirectorTime = playableDirector.time;
        // For example, with duration 10, a pause at 9.99 is past 10 - 0.01666666, so no listener
        // hears it.
        double duration = playableDirector.duration;
        // Only a pause inside the timeline notifies the listeners, not one at its start or end.
        if (playableDirectorTime > 0 && playableDirectorTime < duration - 0.01666666f)
        {
            OnPause();
        }
    }

    // 타임라인 종료시점에 타임라인이 바로 중지되는 현상을 방지하기 위해 Time이 끝나게 가까우면 강제로 Complete
    // 일반적으로 Play 모드에서 SetTime을 변경하여 Skip
    // 단, 다시 Play하면 마지막 프레임에서 부터 재생 때문에 딱 1프레임 정도 텀이 발생함
    void OnTimelineStopped(PlayableDirector playableDirector)
    {
        // Every registered listener hears the stop first, whether or not it counts as completion.
        foreach (var item in InGameBindingSettingDatas)
        {
            item.Key.OnTimelineStop(this);
        }

        double playableDirectorTime = playableDirector.time;
        double duration = playableDirector.duration;
        // For example, with duration 20, a stop at 19 or later completes the playback, while a
        // stop at 10 only notifies the listeners.
        if (!_isCompletionTriggered && playableDirectorTime >= duration * 0.95f)
        {
            TriggerCompletion();
        }
    }

    /// <summary>
    /// 시퀀스와 Reward 기반으로 적절한 타임라인 재생
    /// </summary>
    [InspectorButton("Play" ,"시퀀스 타임라인 실행")]
    public override void Play()
    {
        if (sequenceData == null)
        {
            Debug.LogError($"[SequenceTriggerTimelinePlayer] {gameObject.name}에 TimelineTriggerSequenceData가 할당되지 않았습니다.");
            return;
        }

        // 재생할 Timeline 결정
        var timelineToPlay = DetermineTimelineByCondition();

        if (timelineToPlay == null)
        {
            Debug.LogWarning($"[SequenceTriggerTimelinePlayer] {gameObject.name}: 재생할 Timeline이 없습니다.");
            return;
        }

        // The asset is assigned before the coroutine starts because InGameBindingSetting reads it
        // from the director.
        director.playableAsset = timelineToPlay;
        StartCoroutine(PlayRoutine());
    }

    /// <summary>
    /// 시퀀스 조건에 따라 재생할 Timeline 결정
    /// </summary>
    private PlayableAsset DetermineTimelineByCondition()
    {
        // Choices are tried in order: first timeline, newly reached stage, repeatable current
        // stage, insufficient timeline, then none. Cases 1 and 2 save progress at once, so the
        // choice persists even if the playback never completes.
        int currentReward = GameManager.Instance.DataManager.OutGameData.Reward;

        // Cleared first so that only the first-timeline branch marks this playback.
        _isPlayingFirstTimeline = false;

        // [1] 첫 실행 시
        if (!hasFirstPlayed && sequenceData.FirstTimeline != null)
        {
            Debug.Log("[SequenceTriggerTimelinePlayer] 첫 실행 Timeline 재생");
            // If FirstTimeline is null, hasFirstPlayed stays false and this branch is passed over
            // on every call.
            hasFirstPlayed = true;
            _isPlayingFirstTimeline = true;
            SaveSequenceProgress();
            return sequenceData.FirstTimeline;
        }

        // [2] 새로운 단계 달성 확인 (이전 Reward와 비교)
        var newlyAchievedStage = sequenceData.GetNewlyAchievedStage(lastKnownReward, currentReward);
        if (newlyAchievedStage != null)
        {
            int stageIndex = sequenceData.Stages.IndexOf(newlyAchievedStage);
            Debug.Log($"[SequenceTriggerTimelinePlayer] 새 단계 달성! Stage {stageIndex} (필요 Reward: {newlyAchievedStage.RequiredReward})");
            // Recording the played stage's required reward means it is not offered again as new,
            // and a higher stage reached in the same jump is offered on the next Play.
            lastKnownReward = newlyAchievedStage.RequiredReward;
            SaveSequenceProgress();
            OnNewStageAchieved?.Invoke(stageIndex);
            return newlyAchievedStage.Timeline;
        }

        // [3] 반복 재생 가능한 경우 (PlayOnce = false)
        var currentStage = sequenceData.GetCurrentStage(currentReward);
        // A reached stage marked PlayOnce falls through, so an InsufficientTimeline, if set, plays
        // in its place.
        if (currentStage != null && !currentStage.PlayOnce)
        {
            Debug.Log($"[SequenceTriggerTimelinePlayer] 현재 단계 반복 재생 (Reward: {currentStage.RequiredReward})");
            return currentStage.Timeline;
        }

        // [4] 미달성 Timeline
        if (sequenceData.InsufficientTimeline != null)
        {
            Debug.Log($"[SequenceTriggerTimelinePlayer] 미달성 Timeline 재생 (현재 Reward: {currentReward})");
            return sequenceData.InsufficientTimeline;
        }

        // Play logs a warning and starts nothing on null.
        return null;
    }

    private System.Collections.IEnumerator PlayRoutine()
    {
        // 1. 플레이어 팔로우 포인트
        yield return InGameBindingSetting();

        // Per-playback state is reset here, after binding, so the previous playback's skip,
        // completion and stuck data cannot affect this one.
        hasSkipped = false;
        isPlaying = true;
        _isCompletionTriggered = false;
        _lastTimelineTime = 0f;
        _stuckFrameCount = 0;

        // 플레이어 팔로우 포인트
        foreach (var point in FollowPoints)
        {
            point.SetParent(GameManager.Instance.PlayerStateMachine.transform);
            point.localPosition = Vector3.zero;
        }

        // 2. Graph 재설정 및 재생 시작
        director.RebuildGraph();  // 먼저 그래프 재구성
        director.Play();          // 그 다음 재생

        // 현재 속도 설정 (Graph가 생성된 후에 호출)
        SetPlaybackSpeed(_currentSpeed);

        // 3. 대화 조작 활성화
        GameManager.Instance.InputManager.EnableDialogueControls(this);

        // 4. 모드 설정
        GameManager.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode = playMode;
        GameManager.Instance.PlayModeSetting(playMode);

        // 5. [v5] 완료 감지 방식 선택
        if (!UseSignalForCompletion)
        {
            // 폴백: 코루틴 방식 (Command가 없는 레거시 타임라인용)
            if (_completionWatcher != null)
                StopCoroutine(_completionWatcher);
            _completionWatcher = StartCoroutine(WatchForCompletion());
        }
    }

    private IEnumerator InGameBindingSetting()
    {
        // 타임라인에서 재생된 트랙에 InGameBinding이 처리를 한다면 해당 TrackAsset을 받아서 등록 처리
        nowTimelineAsset = (TimelineAsset)director.playableAsset;
        // Clearing drops the previous playback's listeners, so only this asset's bindings get
        // callbacks.
        InGameBindingSettingDatas.Clear();

        if (timelineInGameBindingData != null)
        {
            foreach (var track in nowTimelineAsset.GetOutputTracks())
            {
                // Only tracks present as keys in the binding data are bound; other tracks keep
                // whatever the director already had.
                if (timelineInGameBindingData.BindingDatas.TryGetValue(track, out var bindingData))
                {
                    GenericBinding(bindingData, track);
                }
            }
        }

        if (playMode != PlayMode.CutSceneMode)
        {
            // Player 팔로우 바인딩
            GameManager.Instance.DataManager.GetTimelineProvider("Player", out var playerProvider);
            // The routine waits on what the player listener's start returns, while listeners
            // started in GenericBinding are not waited on.
            yield return playerProvider.Listener.OnTimelineStart(this);
        }
    }

    public override void Skip()
    {
        // Clearing the flag stops TriggerCompletion from returning early; OnComplete still runs
        // only if isPlaying is true.
        _isCompletionTriggered = false; // Skip도 한 번만 처리하기 위해 리셋
        director.time = director.duration; // 아예 타임라인을 끝까지 진행
        TriggerCompletion();
    }

    /// <summary>
    /// The provider is looked up by ListenerName. A binding found under BindingName is enabled if
    /// it is a Behaviour, then bound to the track. Unless the provider has WithOutListener set, its
    /// listener is registered with the flag named by BindingName set to true, and is then started.
    /// </summary>
    void GenericBinding(TimelineBindingData playerData, TrackAsset track)
    {
        if (GameManager.Instance.DataManager.GetTimelineProvider(playerData.ListenerName, out var provider))
        {
            // 애니메이션 바인딩 가능한 트랙이라면 바인딩 처리
            if (provider.Bindings.TryGetValue(playerData.BindingName, out var binding))
            {
                if (binding is Behaviour behaviour) behaviour.enabled = true;
                director.SetGenericBinding(track, binding);
            }

            // WithOutListener가 false일때만 설정 가능
            if (provider.WithOutListener == false)
            {
                // Listener에 관련 메서드 실행
                SettingInGameBindingData(provider.Listener, playerData);
                provider.Listener.OnTimelineStart(this);
            }
        }
    }

    public override void SetPlaybackSpeed(float speed)
    {
        // For example, 0 and -2 become 0.1, while 1.5 stays 1.5.
        _currentSpeed = Mathf.Max(0.1f, speed);

        // Before PlayRoutine builds the graph this check fails and the speed is only stored; it is
        // applied after the rebuild.
        if (director != null && director.playableGraph.IsValid())
            director.playableGraph.GetRootPlayable(0).SetSpeed(_currentSpeed);

        // The dialogue manager's speed is updated even when the graph is not valid.
        GameManager.Instance.DialogueManager.Speed = _currentSpeed;
    }

    public override float GetPlaybackSpeed()
    {
        return _currentSpeed;
    }

    public void ForceResetAllDialogues()
    {
        // Outside play mode this does nothing.
        if(!Application.isPlaying) return;
        
        GameManager.Instance.DialogueManager.DialogueUIManager.Skip();
    }

    void OnResume()
    {
        foreach (var item in InGameBindingSettingDatas)
        {
            item.Key.OnTimelineResume(this);
        }
    }

    void OnPause()
    {
        foreach (var item in InGameBindingSettingDatas)
        {
            item.Key.OnTimelinePause(this);
        }
    }

    /// <summary>
    /// Timeline 완료를 감지하는 최종 폴백 메커니즘
    /// 타임라인 시간을 폴링하여 종료 지점 검증
    /// </summary>
    private IEnumerator WatchForCompletion()
    {
        // Timeline이 재생 상태가 될 때까지 대기
        yield return new WaitUntil(() => director.state == PlayState.Playing);

        while (true)
        {
            float currentTime = (float)director.time;
            float duration = (float)director.duration;

            // 종료 지점 근처 감지 (약간의 오차 허용)
            if (currentTime >= duration * 0.99f && !_isCompletionTriggered)
            {
                // 실제 완료 시간에 도달했는지 확인 (여유 시간 제공)
                Debug.Log($"[Timeline Watcher] Near end detected: {currentTime:F3} / {duration:F3}");
                yield return new WaitForSeconds(0.1f); // 실제 완료 대기

                // 다시 확인 (사용자가 Skip하거나 변경했을 수 있음)
                if ((float)director.time >= duration * 0.99f)
                {
                    TriggerCompletion();
                    yield break;
                }
            }

            // Timeline이 멈춘 것을 감지 (시간 변화가 없음)
            if (Mathf.Abs(currentTime - _lastTimelineTime) < 0.001f)
            {
                _stuckFrameCount++;
                if (_stuckFrameCount >= 5 && currentTime >= duration * 0.95f && !_isCompletionTriggered)
                {
                    TriggerCompletion();
                    yield break;
                }
            }
            else
            {
                _stuckFrameCount = 0;
            }

            _lastTimelineTime = currentTime;
            yield return null;
        }
    }

    /// <summary>
    /// Timeline 완료 상태를 트리거 (한 번만 호출)
    /// </summary>
    public override void TriggerCompletion()
    {
        // The flag stays set when isPlaying is false, so later calls return early until Skip or
        // the next PlayRoutine clears it.
        if (_isCompletionTriggered) return;

        _isCompletionTriggered = true;

        // 워처 코루틴 중지
        if (_completionWatcher != null)
        {
            StopCoroutine(_completionWatcher);
            _completionWatcher = null;
        }

        // 완료 처리
        if (isPlaying)
            OnComplete();
    }

    /// <summary>
    /// Dialogues are cleared first, then the player and each registered listener hear completion.
    /// After that the mode returns to GameMode, dialogue input is released, and the events fire
    /// last.
    /// </summary>
    void OnComplete()
    {
        ForceResetAllDialogues();
        isPlaying = false;
        // Only the stored value changes here; the graph and dialogue speed keep theirs until the
        // next SetPlaybackSpeed, which PlayRoutine calls with 1.
        _currentSpeed = 1f; // 속도 초기화
        // Cleared so that the next playback can complete; a later stop event then finds isPlaying
        // false and runs nothing.
        _isCompletionTriggered = false;

        if (playMode != PlayMode.CutSceneMode)
        {
            // Player 팔로우 바인딩
            GameManager.Instance.DataManager.GetTimelineProvider("Player", out var playerProvider);
            playerProvider.Listener.OnTimelineComplete(this);
        }

        foreach (var item in InGameBindingSettingDatas)
        {
            item.Key.OnTimelineComplete(this);
        }

        // This checks the scene root's mode, not playMode, so a root left in CutSceneMode is not
        // switched back to GameMode.
        if (GameManager.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode != PlayMode.CutSceneMode)
        {
            GameManager.Instance.CurrentGameSequenceManager.CurrentSceneRoot.PlayMode = PlayMode.GameMode;
            GameManager.Instance.PlayModeSetting(PlayMode.GameMode);
        }

        GameManager.Instance.InputManager.DisableDialogueControls(this);
        GameManager.Instance.DialogueManager.ResetDialogue();

        // FirstTimeline 완료 이벤트 (한 번만 호출)
        if (_isPlayingFirstTimeline)
        {
            Debug.Log("[SequenceTriggerTimelinePlayer] FirstTimeline 완료 - OnFirstTimelineCompleted 이벤트 발생");
            OnFirstTimelineCompleted?.Invoke();
            _isPlayingFirstTimeline = false;
        }

        OnTimelineCompleteEvent?.Invoke();
    }

    /// <summary>
    /// Timeline에서 대화 UI를 켜거나 끌수있도록 지정하는 boolean 타입의 변수를 호출하는 메서드
    /// </summary>
    public override void SettingInGameBindingData(ITimelineListener listener, TimelineBindingData bindingData, bool force = true)
    {
        // Each listener gets one entry, kept until the next binding setup clears the dictionary.
        if (!InGameBindingSettingDatas.ContainsKey(listener))
        {
            InGameBindingSettingDatas.Add(listener, new TimelineInGameBindingSettingData());
        }

        // Other binding names set no flag, but the listener is still registered and told of the
        // command.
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
        // Only InGameCommandSignal is handled; other notifications and signals without a command
        // are ignored, and the command receives this player.
        switch (notification)
        {
            case InGameCommandSignal command: // 인게임에서만 실행되는 Command
                if (command.Command == null) break;
                command.Command.Execute(this);
                break;
        }
    }

    /// <summary>
    /// 현재 시퀀스 진행률 반환 (0.0~1.0)
    /// </summary>
    public float GetSequenceProgress()
    {
        if (sequenceData == null)
            return 0f;

        int currentReward = GameManager.Instance.DataManager.OutGameData.Reward;
        return sequenceData.GetProgress(currentReward);
    }

    /// <summary>
    /// 다음 단계까지 남은 Reward 반환
    /// </summary>
    public int GetRemainingRewardForNextStage()
    {
        if (sequenceData == null)
            return 0;

        int currentReward = GameManager.Instance.DataManager.OutGameData.Reward;
        var nextStage = sequenceData.GetNextStage(currentReward);
        // With no next stage this returns 0.
        return nextStage?.GetRemainingReward(currentReward) ?? 0;
    }

    /// <summary>
    /// 현재 단계 인덱스 반환
    /// </summary>
    public int GetCurrentStageIndex()
    {
        if (sequenceData == null)
            return -1;

        int currentReward = GameManager.Instance.DataManager.OutGameData.Reward;
        var currentStage = sequenceData.GetCurrentStage(currentReward);
        // Returns -1 if no stage is current or the stage is not in Stages.
        return currentStage == null ? -1 : sequenceData.Stages.IndexOf(currentStage);
    }

    /// <summary>
    /// 모든 시퀀스 단계 완료 여부
    /// </summary>
    public bool IsAllStagesCompleted()
    {
        if (sequenceData == null)
            return false;

        int currentReward = GameManager.Instance.DataManager.OutGameData.Reward;
        return sequenceData.IsAllStagesCompleted(currentReward);
    }

    private void LoadSequenceProgress()
    {
        // The two values are loaded by separate key lookups; each cast throws if the stored value
        // has another type.
        var data = GameManager.Instance.DataManager.LoadInGameDataPartial(SaveKey("LastReward"));

        if (data != null && data.TryGetValue(SaveKey("LastReward"), out var lastRewardObj))
        {
            lastKnownReward = (int)lastRewardObj;
        }

        data = GameManager.Instance.DataManager.LoadInGameDataPartial(SaveKey("HasFirstPlayed"));

        if (data != null && data.TryGetValue(SaveKey("HasFirstPlayed"), out var hasFirstPlayedObj))
        {
            hasFirstPlayed = (bool)hasFirstPlayedObj;
        }

        // This fires during Start, before any Play; LoadData does not raise it.
        if (hasFirstPlayed) OnFirstTimelineCompleted?.Invoke(); // FirstTimelineEvent 를 사용한 기록이 있으면 재생 후 소모된 이벤트 실행
    }

    private void SaveSequenceProgress()
    {
        var data = GameManager.Instance.DataManager;
        // Both values are written together on every save, so they stay in step.
        data.SaveInGameDataPartial(new Dictionary<string, object>
        {
            { SaveKey("LastReward"), lastKnownReward },
            { SaveKey("HasFirstPlayed"), hasFirstPlayed }
        });
    }
    
    /// <summary>
    /// The keys are the same as in the partial save, so either path restores the same fields.
    /// </summary>
    public override Dictionary<string, object> SaveData()
    {
        var data = new Dictionary<string, object>();
        
        data.Add(SaveKey("LastReward"), lastKnownReward);
        data.Add(SaveKey("HasFirstPlayed"), hasFirstPlayed);
        
        return data;
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        // A missing key keeps the current value.
        if (data.TryGetValue(SaveKey("LastReward"), out var lastRewardObj))
        {
            lastKnownReward = (int)lastRewardObj;
        }

        if (data.TryGetValue(SaveKey("HasFirstPlayed"), out var hasFirstPlayedObj))
        {
            hasFirstPlayed = (bool)hasFirstPlayedObj;
        }
    }
    
}
