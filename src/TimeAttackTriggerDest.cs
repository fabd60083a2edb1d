/*
 * Handles the goal end of a timed challenge whose starter calls Init. Init either restores saved
 * state or copies the starter's player and time limit, then hooks the optional save point.
 * Interacting at the goal (NotifyObservers) counts as success: it stops both looping timer sounds
 * and animations, notifies the doors, hides the timer UI, disables the collider and saves. Time
 * running out, or dying after the save point was touched, goes through OnTimeOver, which marks the
 * challenge failed. The isTimeOver flag and the collider state are persisted under this trigger's
 * ID.
 */
using System;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class TimeAttackTriggerDest : TimeAttackTimerBase
{
    // 추가 : 반응시킬 문 리스트
    public List<Door> doors;

    [SerializeField]
    private InteractiveSaveTrigger interactiveSaveTrigger;
    
    private TimeAttackTrigger starter;

    public void Init(TimeAttackTrigger starter)
    {
        this.starter = starter;
        // Any saved entry replaces the fresh setup, so a finished challenge does not restart its
        // timer values.
        var data = Singleton<GameManager>.Instance.DataManager.LoadInGameDataPartial(SaveKey("IsTimeOver"));
        if (data != null)
        {
            LoadData(data);
        }
        else
        {
            // player, minute and second are copied from the starter's settings before the timer
            // sprite is drawn.
            this.player = starter.player;
            this.minute = starter.setMinute;
            this.second = starter.setSecond;
            InitTimerSprite();
        }

        // 세이브 포인트 터치 시 종료 리스너 추가
        if (interactiveSaveTrigger)
        {
            // The hook is only added when a save point is assigned. Without one, death never ends
            // the challenge from this class.
            interactiveSaveTrigger.OnSaveTriggerEnter.AddListener(OnSaveTriggerEnter);
        }
    }

    /// <summary>
    /// After the save point is touched, dying ends the challenge as a time-over instead of
    /// resetting it, until the challenge ends by success or by time-over.
    /// </summary>
    private void OnSaveTriggerEnter()
    {
        // The listener is removed again in NotifyObservers, OnTimeOver and OnDisable.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(OnDeadAfterSavePoint);   
    }

    public void StartTimer()
    {
        // The looping sound is tied to this transform, which is how
        // ReturnStoppableSound(this.transform) finds and fades it later.
        Singleton<FmodSfxPool>.Instance.PlaySound("TimerActLoop", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object, true, false);
        ani.Play("timer_run");
        StartTimerAnimation();
    }
    
    public override void NotifyObservers(ObserverType observerType)
    {
        base.NotifyObservers(observerType);
        // The death hook is removed first, so dying after reaching the goal no longer counts as a
        // time-over.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(OnDeadAfterSavePoint);
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);
        // Both looping sounds, this one and the starter's, are faded out.
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(this.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(starter.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        //++ 문 반응
        foreach (var door in doors)
        {
            // Each door in the list is notified, with this goal as the subject.
            door.Notify(this, ObserverType.Default);
        }
        
        EventReference signalSfx;
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("TimerStop", out signalSfx);
        var sfx = Singleton<FmodSfxPool>.Instance.Borrow(signalSfx, Singleton<GameManager>.Instance.PlayerStateMachine.transform);
        sfx.start();
        
        Singleton<GameManager>.Instance.timerUI.HideTimer();
        StopTimerAnimation();
        starter.StopTimerAnimation();

        // IsDataChanged makes SaveData return isTimeOver (still false) and CollEnabled false for
        // the full save.
        IsDataChanged = true;
        coll.enabled = false;
        Singleton<GameManager>.Instance.DataManager.SaveInGameData();
    }

    protected override void OnTimeOver(DamageInfo damageInfo)
    {
        // Runs whether time expired or the player died, so the death hook cannot fire twice.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(OnDeadAfterSavePoint);
        coll.enabled = false;
        IsDataChanged = true;
        isTimeOver = true;

        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(this.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(starter.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        EventReference signalSfx;
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("TimerEnd", out signalSfx);
        var sfx = Singleton<FmodSfxPool>.Instance.Borrow(signalSfx, Singleton<GameManager>.Instance.PlayerStateMachine.transform);
        sfx.start();
        
        ani.Play("timer_idle");
        coll.enabled = false;
    }

    /// <summary>
    /// OnTimeOver has just set IsDataChanged, so SaveData returns the time-over entry for the
    /// partial save.
    /// </summary>
    private void OnDeadAfterSavePoint(DamageInfo damageInfo)
    {
        OnTimeOver(damageInfo);
        Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(SaveData());
    }

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        // After a time-over the goal shows no prompt or outline.
        if (isTimeOver) return;

        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = this;
        interactiveInGameUI.SetTrigger(true);
        SetOutlineAlpha(1f, alphaTime);
    }

    // 시간 제한 타이머와 관련된 게임 오브젝트의 데이터를 저장함. 
    public override Dictionary<string, object> SaveData()
    {
        // Unlike Trigger.SaveData, this leaves IsDataChanged set, so later calls keep returning
        // the entry.
        if (IsDataChanged)
        {
            Dictionary<string, object> data = new();
            data.Add(SaveKey("IsTimeOver"), isTimeOver);
            data.Add(SaveKey("CollEnabled"), coll.enabled);
            return data;
        }

        return null;
    }

    // 시간 제한 타이머와 관련된 게임 오브젝트의 데이터를 로드함. 
    public override void LoadData(Dictionary<string, object> data)
    {
        // The base applies its own "isActive" key, which this class's SaveData never writes.
        base.LoadData(data);
        if (data.TryGetValue(SaveKey("IsTimeOver"), out var isTimeOverObj) && isTimeOverObj is bool)
        {
            isTimeOver = (bool)isTimeOverObj;
            // The timer shows zero whenever the key holds a bool, including false. After a
            // success, for example, it loads as 0:00 with isTimeOver false.
            minute = 0;
            second = 0;
            InitTimerSprite();
        }
        
        if (data.TryGetValue(SaveKey("CollEnabled"), out var collEnabledObj) && collEnabledObj is bool)
        {
            coll.enabled = (bool)collEnabledObj;

            // The idle animation is restored only for a failed challenge.
            if (isTimeOver)
            {
                ani.Play("timer_idle");
            }
        }
    }

    private void OnDisable()
    {
        // Disabling the goal fades its looping sound and drops the death hook, so a disabled goal
        // cannot react to death.
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(this.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(OnDeadAfterSavePoint);
    }
}
