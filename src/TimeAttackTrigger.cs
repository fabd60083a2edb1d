/*
 * Runs a time-attack challenge: on activation the trigger saves a spawn point, may play a camera
 * fly-through over its targets, then opens the start door, starts the timer animation, the
 * destination's timer and the UI timer, and plays its sounds. Start must finish before activation,
 * since it fills player, the camera transposer and the digit materials. A stored IsTimerInteract
 * value of false skips the fly-through, and SaveData reports false once the trigger has been used.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using UnityEngine;
using FMODUnity;
using UnityEngine.Serialization;

public class TimeAttackTrigger : TimeAttackTimerBase
{
    [FoldoutGroup("타이머")]
    [Header("제한시간 (분)")] public int setMinute;
    [FoldoutGroup("타이머")]
    [Header("제한시간 (초)")] public int setSecond;
    [FoldoutGroup("타이머")]
    [Header("목적지")]
    [SerializeField] private TimeAttackTriggerDest dest;
    [FoldoutGroup("문")]
    [Header("시작 문")]
    [SerializeField] private Door startDoor;
    [FoldoutGroup("카메라")]
    [SerializeField] private TimeAttackTriggerTarget[] camTargets;
    
    [FoldoutGroup("카메라")]
    [SerializeField][Range(0.2f,5)]private float cameraMoveSpeed = 2f;
    [FoldoutGroup("카메라")]
    [SerializeField] private float threshold = 2f;

    private CinemachineFramingTransposer cinemachineFramingTransposer;

    private CustomCoroutine cameraCoroutine;

    /// <summary>
    /// Waits for the DataManager before reading singletons; each renderer gets its own material
    /// copy so the per-digit UV offsets set later do not change the shared material.
    /// </summary>
    private IEnumerator Start()
    {
        while (Singleton<GameManager>.Instance.DataManager == null)
            yield return null;
        player = Singleton<GameManager>.Instance.PlayerStateMachine;
        cinemachineFramingTransposer = Singleton<CameraShakeManager>.Instance.VirtualCamera;

        foreach (var render in renders)
        {
            render.material = new Material(render.sharedMaterial);
        }
        
        minute = setMinute;
        second = setSecond;

        // minute and second are set first because InitTimerSprite reads them to show the
        // configured limit.
        dest.Init(this);
        InitTimerSprite();
    }
    public override void NotifyObservers(ObserverType observerType)
    {
        base.NotifyObservers(observerType);
        
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);

        bool showCutscene = true;

        // Disabling the collider stops further enter and exit callbacks, so the challenge cannot
        // be started twice.
        coll.enabled = false;

        IsDataChanged = true;
        // The flag is read before the saves below, so this sees what an earlier save wrote; with
        // no stored value the cutscene plays.
        var loadInGameData = Singleton<GameManager>.Instance.DataManager.LoadInGameDataPartial(SaveKey("IsTimerInteract"));
        if (loadInGameData != null && loadInGameData.TryGetValue(SaveKey("IsTimerInteract"), out var value))
        {
            if (value is bool interact)
                showCutscene = interact;
        }

        Singleton<GameManager>.Instance.DataManager.OutGameData.SpawnPoint = transform.position;
        
        Singleton<GameManager>.Instance.DataManager.SaveInGameData();
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
        
        if (showCutscene)
        {
            // The cutscene runs as a CustomCoroutine registered with the manager and is kept so
            // OnDisable can remove it.
            cameraCoroutine = new CustomCoroutine();
            cameraCoroutine.StartCoroutine(PlayerInteract());
            Singleton<GameManager>.Instance.CustomCoroutineManager.Add(cameraCoroutine);
        }
        else
        {
            if (startDoor != null)
            {
                startDoor.Notify(this, ObserverType.Default);
            }    
            ani.Play("timer_run");
            StartTimeAttack();
        }
    }

    private IEnumerator PlayerInteract()
    {
        // The door opens and the timer starts only after the camera has visited every target and
        // come back to the player.
        yield return CameraMoveRoutine();

        if (startDoor != null)
        {
            startDoor.Notify(this, ObserverType.Default);
        }
        
        ani.Play("timer_run");
        StartTimeAttack();
    }

    private IEnumerator CameraMoveRoutine()
    {
        // Input stays off and the camera is centred vertically with an unlimited soft zone and the
        // configured damping for the whole fly-through; the original ScreenY is kept to restore
        // afterwards.
        Singleton<GameManager>.Instance.PlayModeSetting(PlayMode.InGameCutSceneMode);
        
        player.inputController.SetInputable(false);
        
        var offset = cinemachineFramingTransposer.m_ScreenY;
        cinemachineFramingTransposer.m_ScreenY = 0.5f;
        cinemachineFramingTransposer.m_UnlimitedSoftZone = true;
        SetDamping(cameraMoveSpeed);

        var zOffset = cinemachineFramingTransposer.m_TrackedObjectOffset.z;
        
        foreach (var t in camTargets)
        {
            // dis is the starting distance to this target, used to turn the remaining distance
            // into progress for the zoom.
            var dis = Vector2.Distance(t.Transform.position, player.VirtualCamera.transform.position);

            Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("TimerCameraMove", out var closetSoundEvent);
            Singleton<FmodSfxPool>.Instance.Borrow(closetSoundEvent, transform).start();

            while (Vector2.Distance(t.Transform.position, player.VirtualCamera.transform.position) > threshold)
            {
                player.VirtualCamera.Follow = t.Transform;
                
                // Progress is 1 minus remaining over starting distance; with dis 10 and 4 left,
                // progress 0.6 puts the z offset 60% of the way from zOffset to zOffset minus
                // t.Distance.
                cinemachineFramingTransposer.m_TrackedObjectOffset.z = Mathf.Lerp(zOffset, zOffset - t.Distance,
                    1 - Vector2.Distance(t.Transform.position, player.VirtualCamera.transform.position) / dis);

                yield return MyWaitForUpdate.Get();
            }

            yield return new MyWaitForSeconds(t.WaitTime);
        }

        cinemachineFramingTransposer.m_ScreenY = offset;
        
        SetDamping(1f);
        
        // The return leg measures only horizontal distance to the player and each frame lerps z
        // from its current value back toward zOffset, so the zoom eases back as the camera closes
        // in.
        var playerDis = Mathf.Abs(player.transform.position.x - player.VirtualCamera.transform.position.x);

        while (Mathf.Abs(player.transform.position.x - player.VirtualCamera.transform.position.x) > threshold)
        {
            player.VirtualCamera.Follow = player.transform;

            cinemachineFramingTransposer.m_TrackedObjectOffset.z = Mathf.Lerp(
                cinemachineFramingTransposer.m_TrackedObjectOffset.z, zOffset,
                1 - Mathf.Abs(player.transform.position.x - player.VirtualCamera.transform.position.x) / playerDis );

            yield return MyWaitForUpdate.Get();
        }
        
        // Must run after the loops: it re-enables input and resets the damping and soft zone the
        // cutscene changed.
        CameraDefaultSetting();
        Singleton<GameManager>.Instance.PlayModeSetting(PlayMode.GameMode);
    }

    private void CameraDefaultSetting()
    {
        player.VirtualCamera.Follow = player.transform;
        cinemachineFramingTransposer.m_XDamping = CameraShakeManager.xDamp;
        cinemachineFramingTransposer.m_YDamping = CameraShakeManager.yDamp;
        cinemachineFramingTransposer.m_UnlimitedSoftZone = false;
        player.inputController.SetInputable(true);
    }

    private void SetDamping(float value)
    {
        cinemachineFramingTransposer.m_XDamping = value;
        cinemachineFramingTransposer.m_YDamping = value;
    }
    
    /// <summary>
    /// Both dest and the UI start their timers here.
    /// </summary>
    private void StartTimeAttack()
    {
        // Both sounds are borrowed on this transform, the same one OnTimeOver and OnDisable pass
        // to ReturnStoppableSound.
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("TimerActLoop", out var loopEvent);
        Singleton<FmodSfxPool>.Instance.Borrow(loopEvent, transform).start();
        
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("TimerAct", out var actEvent);
        Singleton<FmodSfxPool>.Instance.Borrow(actEvent, transform).start();
        
        dest.StartTimer();
        Singleton<GameManager>.Instance.timerUI.StartTimer();
        StartTimerAnimation();
    }

    protected override void OnTimeOver(DamageInfo damageInfo)
    {
        Singleton<GameManager>.Instance.timerUI.HideTimer();
        
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);
    }
    
    private void OnDisable()
    {
        // The null-conditionals allow the singletons to be absent when this is disabled; the
        // cutscene is removed only if the manager exists.
        Singleton<FmodSfxPool>.Instance?.ReturnStoppableSound(transform);
        Singleton<GameManager>.Instance?.timerUI.HideTimer();

        if (cameraCoroutine != null)
        {
            if(Singleton<GameManager>.Instance?.CustomCoroutineManager != null)
            {
                Singleton<GameManager>.Instance.CustomCoroutineManager.Remove(cameraCoroutine);
                cameraCoroutine = null;
            }
        }
    }

    public override Dictionary<string, object> SaveData()
    {
        // Reports IsTimerInteract as false once activation has set IsDataChanged, the value
        // NotifyObservers reads to skip the cutscene.
        if (IsDataChanged)
            return new Dictionary<string, object>
            {
                {SaveKey("IsTimerInteract"), false}
            };
        
        return null;
    }

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        
        // Marks this as the player's current area trigger and shows the prompt and outline; the
        // base OnExit clears all three.
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = this;
        interactiveInGameUI.SetTrigger(true);
        SetOutlineAlpha(1f,alphaTime);
        
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        // The interaction flag is read directly in NotifyObservers, so nothing extra is loaded
        // here.
        base.LoadData(data);
    }
}
