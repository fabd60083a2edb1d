/*
 * Runs a tutorial as a list of steps, each step a list of actions whose conditions are wrapped in
 * ConditionWrapper objects on the game's event bus. Activating a step executes its first action
 * and every action that does not wait for conditions. Once all of a waiting action's conditions
 * are met, the following action executes. When every condition of the step is met, the hub cleans
 * up and moves to the next step or finishes. Reset conditions roll progress back, and FixedUpdate
 * shows or hides notices with the play mode and darkens completed ones.
 */
using Enemy.State;
using Eflatun.SceneReference;
using Sirenix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class TutorialHub : MonoBehaviour
{
    [SerializeField] private List<StepAsset> steps = new List<StepAsset>();
    /// <summary>
    /// Parents for speech-bubble notices, chosen by the clamped anchorIndex of a notice config;
    /// ShowNoticeAsync needs at least one entry.
    /// </summary>
    [SerializeField] private List<Transform> noticeAnchors = new List<Transform>();
    [SerializeField] private NoticeView speechBubblePrefab;
    [SerializeField] private PopUpView pannelPrefab;
    [SerializeField] private TutorialHubUI tutorialHubUI;
    [SerializeField] private UnityEvent onTutorialFinished;

    /// <summary>
    /// Position in steps. It survives Cleanup and disable, so re-enabling resumes the current step,
    /// and only FinishTutorial sets it back to 0.
    /// </summary>
    private int index;
    /// <summary>
    /// Every condition wrapper of the current step, waiting or not; the step completes only when
    /// all of them are met.
    /// </summary>
    private readonly List<ConditionWrapper> stepConditions = new();
    private readonly List<ConditionWrapper> resetConditions = new();
    private readonly List<ProgressiveNoticeTracker> progressiveNoticeTrackers = new();
    /// <summary>
    /// One tracker per action asset of the current step; because trackers are assigned through the
    /// indexer, a repeated asset keeps only its last tracker.
    /// </summary>
    private readonly Dictionary<ActionAsset, ActionTracker> actionTrackers = new();
    private readonly List<NoticeView> noticeViews = new();
    /// <summary>
    /// Last play-mode state applied to the notices, so FixedUpdate only shows or hides them when it
    /// changes.
    /// </summary>
    private bool isNoticeActive;
    private EventBusManager bus;
    private PopUpView currentPopUpView; // 保存当前弹窗视图

    /// <summary>
    /// Links a shown notice to its own wrappers over the action's conditions, so FixedUpdate can
    /// darken it once they are all met.
    /// </summary>
    private class ProgressiveNoticeTracker
    {
        public readonly ActionAsset SourceAction;
        public readonly NoticeView View;
        public readonly List<ConditionWrapper> Conditions = new();
        /// <summary>
        /// All on an empty list is true, so a notice whose action has no conditions counts as
        /// complete at once.
        /// </summary>
        public bool IsComplete => Conditions.All(c => c.IsMet);
        /// <summary>
        /// Mirrors the view's darkened state so Darken is only called on a change.
        /// </summary>
        public bool IsDarkened { get; set; }

        public ProgressiveNoticeTracker(ActionAsset action, NoticeView view)
        {
            SourceAction = action;
            View = view;
            IsDarkened = false;
        }

        public void Cleanup()
        {
            foreach (var cond in Conditions)
            {
                cond.Dispose();
            }

            Conditions.Clear();
        }

        public void Reset()
        {
            foreach (var cond in Conditions)
            {
                cond.Reset();
            }

            IsDarkened = false;
        }
    }

    // 跟踪每个动作的状态
    private class ActionTracker
    {
        public readonly ActionAsset Action;
        public readonly List<ConditionWrapper> Conditions = new();
        /// <summary>
        /// Set once the action has run, so OnActionConditionMet does not execute it again within
        /// the step until ResetProgress clears it.
        /// </summary>
        public bool IsExecuted { get; set; }

        public bool AllConditionsMet => Conditions.Count == 0 || Conditions.All(c => c.IsMet);

        public ActionTracker(ActionAsset action)
        {
            Action = action;
        }

        public void Cleanup()
        {
            foreach (var cond in Conditions)
            {
                cond.Dispose();
            }

            Conditions.Clear();
        }

        public void Reset()
        {
            IsExecuted = false;
            foreach (var cond in Conditions)
            {
                cond.Reset();
            }
        }
    }

    private void OnEnable()
    {
        // Cleanup is hooked to the return to the main menu before the first step activates, so
        // leaving the game tears down notices and wrappers even while the hub stays enabled.
        Singleton<GameManager>.Instance.OnBackToMainMenu += Cleanup;
        ActivateStep();
    }

    private void OnDisable()
    {
        // The singleton instance may be null here, so the unsubscribe is guarded, but Cleanup
        // still runs.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.OnBackToMainMenu -= Cleanup;
        }

        Cleanup();
    }

    private void FixedUpdate()
    {
        var isCurrentActive = Singleton<GameManager>.Instance.PlayMode == PlayMode.GameMode;
        // Notices are only touched when the play mode crosses into or out of GameMode, not on
        // every fixed step.
        if (isCurrentActive != isNoticeActive)
        {
            isNoticeActive = isCurrentActive;
            foreach (var notice in noticeViews)
            {
                // Destroyed notices compare equal to null under Unity's object equality and are
                // skipped.
                if (notice == null)
                {
                    continue;
                }

                if (isNoticeActive)
                {
                    notice.Show(false);
                }
                else
                {
                    notice.Hide(true);
                }
            }
        }

        CheckProgressiveNoticeTrackers();
    }

    private void CheckProgressiveNoticeTrackers()
    {
        foreach (var tracker in progressiveNoticeTrackers)
        {
            if (tracker.View == null)
            {
                continue;
            }

            var shouldBeDarkened = tracker.IsComplete;
            // Darken is only called on a transition: a complete, undarkened notice darkens once,
            // and a reset that makes IsComplete false lightens it again.
            if (shouldBeDarkened && !tracker.IsDarkened)
            {
                tracker.View.Darken(true);
                tracker.IsDarkened = true;
            }
            else if (!shouldBeDarkened && tracker.IsDarkened)
            {
                tracker.View.Darken(false);
                tracker.IsDarkened = false;
            }
        }
    }

    private void ActivateStep()
    {
        // Bus and play mode are read again on every activation, since each new step builds fresh
        // wrappers on the bus.
        bus = Singleton<GameManager>.Instance.EventBusManager;
        isNoticeActive = Singleton<GameManager>.Instance.PlayMode == PlayMode.GameMode;

        // With no steps, an index past the end, or a scene load in progress, the component
        // disables itself, which runs OnDisable and Cleanup; the next OnEnable tries the same
        // index again.
        if (steps == null || steps.Count == 0 || index >= steps.Count || Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            enabled = false;
            return;
        }

        var step = steps[index];

        for (var i = 0; i < step.Actions.Count; i++)
        {
            var act = step.Actions[i];

            // 为每个动作创建跟踪器
            var tracker = new ActionTracker(act);
            actionTrackers[act] = tracker;

            foreach (var c in act.Conditions)
            {
                // Conditions of a waiting action report to OnActionConditionMet so they can
                // trigger the next action, and they also sit in the tracker and in stepConditions;
                // conditions of other actions only trigger a completion check.
                if (act.WaitForConditions)
                {
                    var cw = new ConditionWrapper(c, bus, condId => { OnActionConditionMet(act, condId); });
                    tracker.Conditions.Add(cw);
                    stepConditions.Add(cw);
                }
                else
                {
                    var cw = new ConditionWrapper(c, bus, OnConditionMet);
                    stepConditions.Add(cw);
                }
            }

            // The first action always runs at once, and so does any action that does not wait. For
            // example, with actions A(wait), B(wait), C(no wait), A and C run now, while B runs
            // when all of A's conditions are met.
            if (i == 0 || act.WaitForConditions == false)
            {
                ExcuteAction(act);
                tracker.IsExecuted = true;
            }
        }

        foreach (var c in step.ResetConditions)
        {
            // Any reset condition firing rolls back the progress of the whole step, not just one
            // action.
            var cw = new ConditionWrapper(c, bus, id => { ResetProgress(); });
            resetConditions.Add(cw);
        }
    }

    // 重置当前步骤下的所有计数
    private void ResetProgress()
    {
        // Clears the completion flags stored on the condition assets themselves, for both the
        // action and reset conditions of the current step.
        if (index >= 0 && index < steps.Count)
        {
            var currentStep = steps[index];

            foreach (var action in currentStep.Actions)
            {
                foreach (var condition in action.Conditions)
                {
                    condition.IsCompleted = false;
                }
            }

            foreach (var condition in currentStep.ResetConditions)
            {
                condition.IsCompleted = false;
            }
        }

        foreach (var condWrapper in stepConditions)
        {
            condWrapper.Reset();
        }

        // IsExecuted goes back to false, which lets the chain execute actions again later; nothing
        // already shown is re-run here.
        foreach (var tracker in actionTrackers.Values)
        {
            tracker.Reset();
        }

        foreach (var tracker in progressiveNoticeTrackers)
        {
            if (tracker.View == null)
            {
                continue;
            }

            // Reset clears IsDarkened and the view is lightened directly, keeping both in step so
            // FixedUpdate does not toggle it again.
            tracker.Reset();
            tracker.View.Darken(false);
        }
    }

    private void ExcuteAction(ActionAsset act)
    {
        switch (act.Type)
        {
            case ActionType.ShowNotice:
                {
                    var cfg = JsonUtility.FromJson<NoticeConfig>(act.JsonArgs);
                    StartCoroutine(ShowNoticeAsync(cfg, act, () => { }));
                    break;
                }

            case ActionType.ShowPopUp:
                {
                    var popUpConfig = JsonUtility.FromJson<PopUpConfig>(act.JsonArgs);
                    // StopAllCoroutines ends every coroutine on this component, including pending
                    // ShowNoticeAsync calls, AutoClose timers and SetupProgressiveNotice waits, so
                    // those notices lose their timed close.
                    StopAllCoroutines(); // 停止协程避免延时带来冲突
                    StartCoroutine(ShowPopUp(popUpConfig));
                    break;
                }

            case ActionType.StateInject:
                {
                    var cfg = JsonUtility.FromJson<StateInjectConfig>(act.JsonArgs);
                    // A missing entity, or one that is not an EnemyInGameEntity, yields null and
                    // the action does nothing.
                    var target = Singleton<GameManager>.Instance.GetEntity(cfg.TargetID) as EnemyInGameEntity;
                    if (target is not null)
                    {
                        // StateName must match an EnemyStateType member exactly, or Enum.Parse
                        // throws.
                        var stateEnumType = Enum.Parse<EnemyStateType>(cfg.StateName);
                        var targetPattern = target.EnemyStateMachine.GetState(stateEnumType).Pattern;

                        // Each execution adds another handler; whenever the enemy enters that
                        // state, the coroutines on its state machine's runner are stopped.
                        targetPattern.EnterEvent += stateObj =>
                        {
                            // 注入指定敌人的行为模式以使其停止行动
                            stateObj.StateMachine.Runner.StopAllCoroutines();
                            return null;
                        };
                    }

                    break;
                }

            // 使实体无敌
            case ActionType.InvincibleEntity:
                {
                    var cfg = JsonUtility.FromJson<InvincibleEntityConfig>(act.JsonArgs);
                    var target = Singleton<GameManager>.Instance.GetEntity(cfg.TargetID) as EnemyInGameEntity;
                    if (target is not null)
                    {
                        target.EnemyStateMachine.Entity.IsInvincible = cfg.Invincible;
                    }

                    break;
                }

            // 修改玩家状态机中的数据
            case ActionType.PlayerDataInject:
                {
                    var cfg = JsonUtility.FromJson<PlayerDataInjectConfig>(act.JsonArgs);
                    var playerFSM = Singleton<GameManager>.Instance.PlayerStateMachine;
                    if (playerFSM != null)
                    {
                        var runtimeData = playerFSM.PlayerRunTimeData;
                        // An unknown DataKey, or a value that fails to parse, leaves the runtime
                        // data unchanged; float values are parsed with the current culture's
                        // number format.
                        switch (cfg.DataKey)
                        {
                            case "CanThrowShuriken":
                                if (bool.TryParse(cfg.DataValue, out var canThrowShuriken))
                                {
                                    runtimeData.CanThrowShuriken = canThrowShuriken;
                                }

                                break;
                            case "Estus":
                                if (int.TryParse(cfg.DataValue, out var estus))
                                {
                                    runtimeData.Estus = estus;
                                }

                                break;
                            case "Reward":
                                if (int.TryParse(cfg.DataValue, out var reward))
                                {
                                    runtimeData.Reward = reward;
                                }

                                break;
                            case "Money":
                                if (int.TryParse(cfg.DataValue, out var money))
                                {
                                    runtimeData.Money = money;
                                }

                                break;
                            case "Stamina":
                                if (float.TryParse(cfg.DataValue, out var stamina))
                                {
                                    runtimeData.Stamina = stamina;
                                }

                                break;
                            case "MaxStamina":
                                if (float.TryParse(cfg.DataValue, out var maxStamina))
                                {
                                    runtimeData.MaxStamina = maxStamina;
                                }

                                break;
                            case "SkillPoint":
                                if (float.TryParse(cfg.DataValue, out var skillPoint))
                                {
                                    runtimeData.SkillPoint = skillPoint;
                                }

                                break;
                            case "MaxSkillPoint":
                                if (float.TryParse(cfg.DataValue, out var maxSkillPoint))
                                {
                                    runtimeData.MaxSkillPoint = maxSkillPoint;
                                }

                                break;
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The delay uses scaled time through WaitForSeconds, so it does not advance while the time
    /// scale is 0.
    /// </summary>
    private IEnumerator ShowPopUp(PopUpConfig popUpConfig)
    {
        // 延时显示
        yield return new WaitForSeconds(popUpConfig.delayBeforeShow);

        // 等待游戏恢复运行且不在加载场景时才显示引导弹窗
        while (Singleton<GameManager>.Instance.PlayMode == PlayMode.PauseMode || Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            yield return null;
        }

        var pannel = Singleton<GameManager>.Instance.UIManager.ShowUI<PopUpView>(pannelPrefab.gameObject);
        currentPopUpView = pannel; // 保存当前弹窗视图
        // Pushed onto the UI manager's pause UIs; currentPopUpView is what Cleanup later closes
        // and hides.
        Singleton<GameManager>.Instance.UIManager.PushPauseUI(pannel);

        yield return pannel.Show(popUpConfig);
    }

    /// <summary>
    /// Takes one of two paths. With canvasOverride, the notice is created by the TutorialHubUI and
    /// arrives in a callback; otherwise, a speech bubble is instantiated under an anchor at once.
    /// Either way, the view joins noticeViews and onClosed runs immediately or after the auto-hide
    /// delay.
    /// </summary>
    public IEnumerator ShowNoticeAsync(NoticeConfig cfg, ActionAsset act, Action onClosed)
    {
        // 当其他动作的条件被满足而导致执行新动作时 需要更新cfg.replacePrevious的值给新动作使用
        if (cfg.canvasOverride)
        {
            var tutorialHubUF = Singleton<GameManager>.Instance.UIManager.ShowUI<TutorialHubUI>(tutorialHubUI.gameObject);
            var updatedCfg = cfg;
            updatedCfg.replacePrevious = act.WaitForConditions;
            yield return tutorialHubUF.AddNoticeViewAsync(updatedCfg, createdView =>
            {
                if (createdView != null)
                {
                    noticeViews.Add(createdView);

                    if (updatedCfg.autoHide)
                    {
                        StartCoroutine(AutoClose(createdView, updatedCfg.autoHideSeconds, onClosed));
                    }
                    else
                    {
                        onClosed?.Invoke();
                    }
                }

                // 设置条件跟踪
                if (createdView != null && cfg.darkenOnComplete)
                {
                    // Fresh wrappers over the action's conditions with empty callbacks; they only
                    // feed IsMet, which FixedUpdate reads to darken the view.
                    var tracker = new ProgressiveNoticeTracker(act, createdView);

                    foreach (var condition in act.Conditions)
                    {
                        var cw = new ConditionWrapper(condition, bus, condId =>
                        {
                            // 条件触发时的处理将在OnActionConditionMet中统一处理
                        });
                        tracker.Conditions.Add(cw);
                    }

                    progressiveNoticeTrackers.Add(tracker);
                }
            });
        }
        else
        {
            if (act.WaitForConditions)
            {
                // 同锚点引导陈述应该切换而不是累加
                for (var i = noticeViews.Count - 1; i >= 0; i--)
                {
                    // Walks backwards so RemoveAt does not skip the entry that shifts into the
                    // freed slot; only notices under the same clamped anchor are closed.
                    if (noticeViews[i] != null && noticeViews[i].transform.parent == noticeAnchors[Mathf.Clamp(cfg.anchorIndex, 0, noticeAnchors.Count - 1)])
                    {
                        noticeViews[i].Close();
                        noticeViews.RemoveAt(i);
                    }
                }
            }

            // Clamping maps an out-of-range anchorIndex to the nearest end: 5 with three anchors
            // gives 2, and -1 gives 0. With no anchors, the maximum becomes -1 and indexing
            // throws.
            var idx = Mathf.Clamp(cfg.anchorIndex, 0, noticeAnchors.Count - 1);
            var parent = noticeAnchors[idx];
            // A null anchor entry falls back to the hub's own transform.
            if (parent == null)
            {
                parent = transform;
            }
            var view = Instantiate(speechBubblePrefab, parent);
            view.transform.position = parent.position;
            view.Init(cfg);
            noticeViews.Add(view);

            if (cfg.autoHide)
            {
                StartCoroutine(AutoClose(view, cfg.autoHideSeconds, onClosed));
            }
            else
            {
                onClosed?.Invoke();
            }
        }
    }

    /// <summary>
    /// Closes the view after sec seconds of scaled time if it still exists; done is invoked only
    /// when the view was already destroyed, and the view leaves noticeViews in both cases.
    /// </summary>
    private IEnumerator AutoClose(NoticeView v, float sec, Action done)
    {
        yield return new WaitForSeconds(sec);
        if (v)
        {
            v.Close();
        }
        else
        {
            done?.Invoke();
        }

        noticeViews.Remove(v);
    }

    private void OnActionConditionMet(ActionAsset action, string condId)
    {
        // Actions without a tracker, such as after Cleanup has cleared the dictionary, are
        // ignored.
        if (!actionTrackers.TryGetValue(action, out var tracker))
        {
            return;
        }

        // 检查该动作的所有条件是否都已满足
        if (!tracker.AllConditionsMet)
        {
            return;
        }

        // 找到下一个未执行的动作
        // 再根据WaitForConditions属性决定是否等待该动作的条件满足
        // 一个动作 执行-等待满足 的生命周期
        var currentStep = steps[index];
        // IndexOf returns the first matching position, and the action after it in the list is the
        // one executed; the last action has no follower.
        var currentActionIndex = currentStep.Actions.IndexOf(action);

        // 执行下一个动作
        if (currentActionIndex >= 0 && currentActionIndex < currentStep.Actions.Count - 1)
        {
            var nextActionIndex = currentActionIndex + 1;
            var nextAction = currentStep.Actions[nextActionIndex];

            // An action that already ran, such as a non-waiting one executed at activation, is not
            // executed again.
            if (actionTrackers.TryGetValue(nextAction, out var nextTracker) && !nextTracker.IsExecuted)
            {
                ExcuteAction(nextAction);
                nextTracker.IsExecuted = true;

                // 如果是引导动作且需要渐变暗，设置进度跟踪
                if (nextAction.Type == ActionType.ShowNotice)
                {
                    // The empty catch swallows a JSON parse failure, so the completion check below
                    // still runs.
                    try
                    {
                        var cfg = JsonUtility.FromJson<NoticeConfig>(nextAction.JsonArgs);
                        if (cfg.darkenOnComplete)
                        {
                            StartCoroutine(SetupProgressiveNotice(nextAction, cfg));
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        // 检查步骤是否完成
        CheckStepCompletion();
    }

    /// <summary>
    /// Waits 0.1 seconds and then takes the last entry of noticeViews as the notice the chained
    /// action created, so it relies on that notice having been added within the delay.
    /// </summary>
    private IEnumerator SetupProgressiveNotice(ActionAsset action, NoticeConfig config)
    {
        // 等待NoticeView创建完成
        yield return new WaitForSeconds(0.1f);

        // 获取最新创建的NoticeView
        if (noticeViews.Count > 0)
        {
            var latestView = noticeViews[noticeViews.Count - 1];
            if (latestView != null)
            {
                var tracker = new ProgressiveNoticeTracker(action, latestView);

                foreach (var condition in action.Conditions)
                {
                    var cw = new ConditionWrapper(condition, bus, condId =>
                    {
                        // 条件触发时的处理将在OnActionConditionMet中统一处理
                    });
                    tracker.Conditions.Add(cw);
                }

                progressiveNoticeTrackers.Add(tracker);
            }
        }
    }

    private void CheckStepCompletion()
    {
        // A step without conditions has no wrappers to call back, so it is never advanced here.
        if (stepConditions.Count == 0)
        {
            return;
        }

        if (stepConditions.All(c => c.IsMet))
        {
            // Cleanup runs before the index moves, so the finished step's wrappers and trackers
            // are disposed before the next step builds its own. For example, with three steps,
            // completing index 2 makes the index 3 and finishes the tutorial.
            Cleanup();
            index++;
            if (index >= steps.Count)
            {
                FinishTutorial();
            }
            else
            {
                ActivateStep();
            }
        }
    }
    /// <summary>
    /// Conditions of non-waiting actions only need a completion check.
    /// </summary>
    private void OnConditionMet(string condId)
    {
        CheckStepCompletion();
    }

    private void FinishTutorial()
    {
        // Resetting to 0 means a later OnEnable starts the tutorial from the first step.
        index = 0;
        onTutorialFinished?.Invoke();
    }

    /// <summary>
    /// Disposes every wrapper and tracker, closes the notices, hides the tutorial UI and the
    /// current popup, and empties the lists; index is left unchanged.
    /// </summary>
    private void Cleanup()
    {
        foreach (var cw in stepConditions)
        {
            cw.Dispose();
        }

        foreach (var cw in resetConditions)
        {
            cw.Dispose();
        }

        foreach (var tracker in progressiveNoticeTrackers)
        {
            tracker.Cleanup();
        }

        foreach (var tracker in actionTrackers.Values)
        {
            tracker.Cleanup();
        }

        actionTrackers.Clear();

        foreach (var ntv in noticeViews)
        {
            if (ntv != null)
            {
                ntv.Close();
            }
        }

        // 关闭教程指示UI
        Singleton<GameManager>.Instance.UIManager.HideUI(tutorialHubUI.gameObject.name);

        // 关闭当前弹窗
        if (currentPopUpView != null)
        {
            currentPopUpView.Close();
            Singleton<GameManager>.Instance.UIManager.HideUI(currentPopUpView.gameObject.name);
            currentPopUpView = null;
        }

        noticeViews.Clear();
        stepConditions.Clear();
        resetConditions.Clear();
        progressiveNoticeTrackers.Clear();
    }
}
