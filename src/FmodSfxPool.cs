/*
 * Pools FMOD event instances per event GUID so sound effects are borrowed, played, stopped and
 * reused instead of created each time. Borrow pops a pooled instance or creates one, then records
 * it in the active set, the per-transform sets and its pool's in-use set; Return undoes that
 * tracking and pushes it back onto the pool's stack. Each new instance carries a GCHandle to its
 * SoundInfo as FMOD user data, which is how Return, Untrack, SafeRelease and the static stop
 * callback find the record again. The stop callback only queues work, and Update drains that queue
 * after refreshing every active sound's Distance_Volume from the player's distance.
 */
using FMOD;
using FMOD.Studio;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

public sealed class FmodSfxPool : Singleton<FmodSfxPool>
{
    /// <summary>
    /// Per-event pool: stack holds returned records ready for reuse and inUse holds borrowed ones;
    /// Borrow takes from the stack and Return pushes back onto it.
    /// </summary>
    private class Pool
    {
        /// <summary>
        /// 0 means no cap; above 0, Borrow refuses to create a new instance once inUse reaches it,
        /// though a record already on the stack can still be popped.
        /// </summary>
        public int maxCapacity;
        // 후입선출 (마지막에 빌려간 이펙트가 먼저 사용될 수 있게 함.)
        public readonly Stack<SoundInfo> stack = new();
        public readonly HashSet<SoundInfo> inUse = new();
    }
    /// <summary>
    /// Tracking record for one pooled instance, reused across borrows; a GCHandle to it is stored
    /// as the instance's user data.
    /// </summary>
    private class SoundInfo
    {
        public FMOD.Studio.EventInstance Inst;
        public Transform Src;
        /// <summary>
        /// Position of Src at borrow time; Update measures distance from here instead of from Src
        /// when OnceAttach is set.
        /// </summary>
        public Vector3 StartPosition;
        public string Key;
        /// <summary>
        /// Event max distance from its description, or SafeDistance if that cannot be read; the
        /// player distance is divided by it to get attenuation.
        /// </summary>
        public float MaxDist;
        /// <summary>
        /// Cached id of the Distance_Volume parameter, or null if the event has none, in which case
        /// Update sets the parameter by name.
        /// </summary>
        public PARAMETER_ID? Pid;
        public Pool Pool;
        public bool OnceAttach;
        /// <summary>
        /// UI sounds are skipped by PauseAllSfx.
        /// </summary>
        public bool isUISound;
        /// <summary>
        /// Set by the pause methods; Update skips paused sounds, and the flag keeps pause and
        /// resume calls from repeating on the same instance.
        /// </summary>
        public bool IsPaused;
    }

    /// <summary>
    /// Keyed by the event GUID string; a pool is created on the first borrow of that event and
    /// never removed.
    /// </summary>
    private readonly Dictionary<string, Pool> _pools = new();
    /// <summary>
    /// Every borrowed, not yet returned record; Update and the global pause methods iterate it.
    /// </summary>
    private readonly HashSet<SoundInfo> _active = new();
    /// <summary>
    /// Borrowed records grouped by the transform they were borrowed for; a set is removed once it
    /// empties.
    /// </summary>
    private readonly Dictionary<Transform, HashSet<SoundInfo>> _byTransform = new();
    /// <summary>
    /// Reused each frame by Update to collect invalid instances, since _active cannot be changed
    /// while it is being enumerated.
    /// </summary>
    private readonly List<SoundInfo> _toRemove = new(64);

    // OnEventStopped를 Static으로 미리 만들어서 GC Alloc을 0으로.
    // static readonly 델리게이트는 GC 수집 대상이 되지 않음 (앱 종료까지 유지됨)
    private static readonly FMOD.Studio.EVENT_CALLBACK OnStoppedCb = OnEventStopped;

    /// <summary>
    /// Fallback max distance used when getMinMaxDistance fails on the event description.
    /// </summary>
    private const int SafeDistance = 60;
    /// <summary>
    /// Last normalized clip time per transform for PlayLoopSound, keyed by the transform's instance
    /// ID as a string.
    /// </summary>
    private Dictionary<string, float> previousNormalizedTimes = new Dictionary<string, float>();
    public SFXSoundProfile SoundProfile;

    /// <summary>
    /// Actions posted by the FMOD stop callback; a concurrent queue lets it enqueue while Update
    /// drains on the main thread.
    /// </summary>
    private readonly ConcurrentQueue<Action> _mainThread = new();

    // OnApplicationQuit 이후 main thread queue에 작업이 들어가지 않도록 함
    private volatile bool _isQuitting;

    /// <summary>
    /// Waits one frame at a time until GameManager exists, then subscribes OnSceneChanged so every
    /// active sound is returned before a scene transition.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        while (Singleton<GameManager>.Instance == null)
            yield return null;
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneTransition.AddListener(OnSceneChanged);
    }

    private void OnSceneChanged(SceneRoot sceneRoot)
    {
        // 현재 추적 중인 사운드 복사본 생성 (반복 중 컬렉션 수정 방지)
        if (_active == null || _active.Count <= 0) return;
        var sounds = new List<SoundInfo>(_active);
        foreach (var soundInfo in sounds)
        {
            // Return 내부에서 _active, _byTransform, pool.inUse 정리됨
            Return(soundInfo.Inst);
        }
    }
    
    /// <summary>
    /// Hands out an instance of the event for _transform that the caller must start, or a default
    /// invalid instance for a null reference or a full pool. _transform must be non-null because
    /// its position is read before any check, and the player must exist because its distance sets
    /// the initial volume.
    /// </summary>
    public FMOD.Studio.EventInstance Borrow(FMODUnity.EventReference eventReference, Transform _transform, bool stoppable = true, bool onceAttach = false, bool isUISound = false)
    {
        if (eventReference.IsNull)
        {
            return default(FMOD.Studio.EventInstance);
        }
        // The GUID string is both the pool key and the record's Key, which SelectedSoundReturn
        // matches against.
        var guid = eventReference.Guid.ToString();

        // 풀 가져오기 (없으면 생성)
        if (!_pools.TryGetValue(guid, out var pool))
        {
            pool = new Pool();
            _pools[guid] = pool;
        }

        SoundInfo soundInfo;
        PARAMETER_ID? pidOrNull = null;
        float dist = SafeDistance;
        FMOD.Studio.EventInstance inst;

        // 인스턴스: 재사용 또는 새로 생성
        if (pool.stack.Count > 0)
        {
            // A pooled record keeps its instance, handle, callback, Pid and MaxDist from creation;
            // only the per-borrow fields below are set again.
            soundInfo = pool.stack.Pop();
        }
        else
        {
            // 만약 폴의 최대 갯수가 설정되어있는 경우 새로 생성 못함.
            if (pool.maxCapacity > 0 && pool.inUse.Count >= pool.maxCapacity)
            {
                return default(FMOD.Studio.EventInstance);
            }
            // New instance: the parameter id and max distance are read once here and cached on the
            // record.
            var eventInstance = FMODUnity.RuntimeManager.CreateInstance(eventReference);
            eventInstance.getDescription(out EventDescription desc);
            if (desc.getParameterDescriptionByName("Distance_Volume", out PARAMETER_DESCRIPTION pd) == FMOD.RESULT.OK)
            {
                pidOrNull = pd.id;
            }
            if (desc.getMinMaxDistance(out _, out float maxDist) == FMOD.RESULT.OK)
                dist = maxDist;

            soundInfo = new SoundInfo { Inst = eventInstance, Key = guid, Pool = pool, MaxDist = dist, Pid = pidOrNull };

            // Only new instances get the callback and GCHandle; reused ones still carry theirs.
            AttachCallback(eventInstance, soundInfo);
        }
        inst = soundInfo.Inst;

        // 공통 초기화 (재사용과 신규 생성 모두 동일하게 수행.)
        soundInfo.Src = _transform;
        soundInfo.StartPosition = soundInfo.Src.position;
        soundInfo.OnceAttach = onceAttach;
        soundInfo.isUISound = isUISound;

        // Return clears IsPaused but does not unpause the FMOD instance, so a record paused before
        // it was returned is unpaused here.
        inst.setPaused(false);

        // 추적 등록
        _active.Add(soundInfo);
        if (_transform && soundInfo.Src)
        {
            // The instance's 3D position then follows the transform.
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(inst, _transform);
            if (!_byTransform.TryGetValue(_transform, out var set))
            {
                set = new HashSet<SoundInfo>();
                _byTransform[_transform] = set;
            }
            set.Add(soundInfo);

            // Sets Distance_Volume before the caller starts the sound instead of waiting for
            // Update; e.g. MaxDist 60 and d 15 give attenuation 0.25 and volume 0.75, and any d
            // beyond 60 gives 0.
            float d = Vector3.Distance(soundInfo.Src.position, GameManager.Instance.PlayerStateMachine.transform.position);
            if (d <= soundInfo.MaxDist)
            {
                var attenuationPercentage = Mathf.Clamp01(d / Mathf.Max(0.0001f, soundInfo.MaxDist));
                var volPercentage = 1 - attenuationPercentage;
                inst.setParameterByName("Distance_Volume", volPercentage, false);
            }
            else
            {
                inst.setParameterByName("Distance_Volume", 0);
            }
        }

        pool.inUse.Add(soundInfo);
        return inst;
    }

    /// <summary>
    /// Starts a pooled sound each time the animator's layer-0 clip crosses one of the given frame
    /// indices; meant to be called every frame, and with indices inside the clip the first call for
    /// a transform only records the time, because the stored previous time starts at 1.0.
    /// </summary>
    public void PlayLoopSound(Animator ani, List<float> indexes, FMODUnity.EventReference eventReference, Transform _transform)
    {
        AnimatorStateInfo stateInfo = ani.GetCurrentAnimatorStateInfo(0);
        AnimatorClipInfo[] clipInfo = ani.GetCurrentAnimatorClipInfo(0);
        AnimationClip currentClip = null;

        if (clipInfo.Length > 0)
        {
            currentClip = clipInfo[0].clip;
        }

        if (currentClip == null) return;

        // Frames in the clip, e.g. 30 fps × 1.5 s = 45; an index of 15 then triggers at normalized
        // time 0.333.
        int totalFrames = Mathf.RoundToInt(currentClip.frameRate * currentClip.length);
        // Keeps only the fractional part for looping states, e.g. 2.3 becomes 0.3.
        float currentNormalizedTime = Mathf.Repeat(stateInfo.normalizedTime, 1.0f);

        previousNormalizedTimes.TryAdd(_transform.GetInstanceID().ToString(), 1.0f);

        float previousNormalizedTime = previousNormalizedTimes[_transform.GetInstanceID().ToString()];
        // A wrap means the loop restarted since the last call, e.g. previous 0.95 and current
        // 0.05; the initial 1.0 never counts as one.
        bool wrapped = currentNormalizedTime < previousNormalizedTime && previousNormalizedTime < 1.0f;

        foreach (float index in indexes)
        {
            float triggerNormalized = index / totalFrames;

            // Fires once when playback crosses the trigger point. A wrap from near 1 back to 0
            // covers both the end of the old loop and the start of the new one.
            if (wrapped
                ? (previousNormalizedTime < triggerNormalized || currentNormalizedTime >= triggerNormalized)
                : (previousNormalizedTime < triggerNormalized && currentNormalizedTime >= triggerNormalized))
            {
                // Each crossing borrows a separate pooled instance; it goes back through the stop
                // callback once the event stops, or through a Return call.
                var eventInst = Borrow(eventReference, _transform);

                if (eventInst.isValid())
                {
                    eventInst.setPaused(false);
                    eventInst.start();
                }
            }
        }
        previousNormalizedTimes[_transform.GetInstanceID().ToString()] = currentNormalizedTime;
    }

    /// <summary>
    /// refName은 "Attack", "Die"등의 문자열임
    /// dictionary에 키로 전달되는 문자열임.
    /// </summary>
    public FMOD.Studio.EventInstance PlaySound(string refName, Transform scr, Dictionary<string, FMODUnity.EventReference> soundProfile, bool stoppable = true, bool isUiSound = false)
    {
        // Borrows and starts the event mapped to refName; returns default without starting when
        // Borrow gives back an invalid instance, so callers check isValid before using the result.
        soundProfile.TryGetValue(refName, out var eventReference);
        var eventInst = Borrow(eventReference, scr, stoppable, isUISound: isUiSound);
        if (!eventInst.isValid())
        {
            return default(FMOD.Studio.EventInstance);
        }
        eventInst.setPaused(false);
        eventInst.start();
        return eventInst;
    }

    /// <summary>
    /// Returns every sound borrowed for transform with the given stop mode; the set is copied first
    /// because each Return removes its record from it.
    /// </summary>
    public void ReturnStoppableSound(Transform transform, FMOD.Studio.STOP_MODE stopMode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT)
    {
        if (!_byTransform.TryGetValue(transform, out var set)) return;

        var soundInfos = new List<SoundInfo>(set);

        foreach (var soundInfo in soundInfos)
        {
            Return(soundInfo.Inst, stopMode);
        }

        // 예외 처리 - 위의 엉성한 로직상 함수 호출이 완료된 시점에 딕셔너리에 transform 키가 남아있음.
        if (_byTransform.TryGetValue(transform, out var transformSet))
        {
            if (transformSet != null && transformSet.Count == 0)
                _byTransform.Remove(transform);
        }
    }

    /// <summary>
    /// Returns only one sound borrowed for _transform whose event GUID matches the reference; with
    /// several matches, which one depends on HashSet order.
    /// </summary>
    public void SelectedSoundReturn(Transform _transform, FMODUnity.EventReference reference)
    {
        if (!_byTransform.TryGetValue(_transform, out var set)) return;

        var soundInfos = new List<SoundInfo>(set);
        var guid = reference.Guid.ToString();
        foreach (var soundInfo in soundInfos)
        {
            if (soundInfo.Key == guid)
            {
                Return(soundInfo.Inst);
                break;
            }
        }
    }

    // Return
    public void Return(FMOD.Studio.EventInstance inst, FMOD.Studio.STOP_MODE stopMode = FMOD.Studio.STOP_MODE.ALLOWFADEOUT)
    {
        // Ends tracking, then recycles the instance into its pool, or releases it outright if its
        // user data, record or pool is missing. Untrack runs first because it finds the transform
        // set through Src, which is cleared below.
        if (!inst.isValid()) return;
        Untrack(inst);
        inst.getUserData(out var userData);
        if (userData == IntPtr.Zero)
        {
            SafeRelease(inst);
            return;
        }
        var handle = (System.Runtime.InteropServices.GCHandle)userData;
        var soundInfo = handle.Target as SoundInfo;
        if (soundInfo == null)
        {
            SafeRelease(inst);
            return;
        }
        var pool = soundInfo.Pool;
        if (pool == null)
        {
            SafeRelease(inst);
            return;
        }
        // The record goes on the stack right after this stop, so a later Borrow can reuse it while
        // a fade-out from ALLOWFADEOUT is still sounding.
        inst.stop(stopMode);

        ResetParametersToDefault(inst);

        inst.setTimelinePosition(0);
        soundInfo.Src = null;             // 재사용 시 항상 Init으로 설정되며, 파괴된 오브젝트 참조 방지
        soundInfo.IsPaused = false;

        // 풀에 다시 반환
        pool.stack.Push(soundInfo);
    }

    // 이벤트 종료 감지
    [AOT.MonoPInvokeCallback(typeof(FMOD.Studio.EVENT_CALLBACK))]
    private static FMOD.RESULT OnEventStopped(FMOD.Studio.EVENT_CALLBACK_TYPE type,
                                  IntPtr _inst,
                                  IntPtr _params)
    {
        // Static and marked MonoPInvokeCallback because FMOD calls it from native code; it only
        // reads the record through the user-data handle and defers the Return to the main thread
        // through the queue.
        if ((type & FMOD.Studio.EVENT_CALLBACK_TYPE.STOPPED) != 0)
        {
            // Wraps the raw native pointer so the usual EventInstance calls work on it.
            var inst = new FMOD.Studio.EventInstance(_inst);
            if (inst.isValid() == false) return FMOD.RESULT.OK;
            inst.getUserData(out var userData);
            if (userData == IntPtr.Zero) return FMOD.RESULT.OK;
            var handle = (System.Runtime.InteropServices.GCHandle)userData;
            if (handle.Target is SoundInfo soundInfo)
            {
                if (Singleton<FmodSfxPool>.Instance != null && !Singleton<FmodSfxPool>.Instance._isQuitting)
                {
                    Singleton<FmodSfxPool>.Instance.EnqueueMainThread(() =>
                    {
                        // Only an instance still out and stopped goes back: one that Return already pooled,
                        // or that was borrowed and started again since, is left alone.
                        inst.getPlaybackState(out var state);
                        if (soundInfo.Pool.inUse.Contains(soundInfo) && state == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                            Singleton<FmodSfxPool>.Instance.Return(inst, FMOD.Studio.STOP_MODE.IMMEDIATE);
                    });
                }
            }
        }
        // OK is returned on every path, so FMOD sees no error from this callback.
        return FMOD.RESULT.OK;
    }

    // 콜백 부착
    private void AttachCallback(FMOD.Studio.EventInstance inst, SoundInfo si)
    {
        // A normal GCHandle keeps the record alive while FMOD holds only the raw pointer;
        // SafeRelease is the one place it is freed.
        var handle = System.Runtime.InteropServices.GCHandle.Alloc(si);
        inst.setUserData((IntPtr)handle);
        // Only the STOPPED type is requested, the one type OnEventStopped acts on.
        inst.setCallback(OnStoppedCb, FMOD.Studio.EVENT_CALLBACK_TYPE.STOPPED);
    }

    // Event Instance에 설정되어있는 파라미터 값들을 원래대로 돌림.
    // 이 동작을 하지 않으면 Tutorial - 점프 사운드, 움직이기 사운드가 플레이어가 1 번 옆으로 움직이고 2번째에 점프(이중점프)시 점프시 동작하는 문제점이 발생함.
    // 점프할 때 playerRigidbody.linearVelocityX 값이 있으면 Distance_Volume이 non-zero가 되어 그 다음 점프가 웅웅 소리남.
    private static void ResetParametersToDefault(FMOD.Studio.EventInstance inst)
    {
        if (inst.isValid() == false) return;
        if (inst.getDescription(out var desc) != FMOD.RESULT.OK) return;
        if (desc.getParameterDescriptionCount(out var paramCount) != FMOD.RESULT.OK) return;

        // Every parameter in the description, Distance_Volume included, is set to 0 rather than to
        // its declared default value.
        for (int i = 0; i < paramCount; i++)
        {
            if (desc.getParameterDescriptionByIndex(i, out var pd) == FMOD.RESULT.OK)
            {
                inst.setParameterByID(pd.id, 0.0f);
            }
        }
    }

    /// <summary>
    /// Removes the record from _active, from its transform's set (dropping the set once empty) and
    /// from its pool's in-use set; it does not touch the stack, the handle or the FMOD instance.
    /// </summary>
    private void Untrack(FMOD.Studio.EventInstance inst)
    {
        inst.getUserData(out var userData);
        if (userData == IntPtr.Zero) return;
        var handle = (System.Runtime.InteropServices.GCHandle)userData;
        var soundInfo = handle.Target as SoundInfo;
        if (soundInfo == null) return;
        _active.Remove(soundInfo);
        var _transform = soundInfo.Src;
        if (_transform != null && _byTransform.TryGetValue(_transform, out var set))
        {
            set.Remove(soundInfo);
            if (set.Count == 0)
                _byTransform.Remove(_transform);
        }
        // 풀 멤버십 제거
        if (soundInfo.Pool != null)
        {
            soundInfo.Pool.inUse.Remove(soundInfo);
        }
    }
    
    /// <summary>
    /// 안전한 인스턴스 해제. 콜백 우당이 있으면 GCHandle도 해제 시도함.
    /// </summary>
    private static void SafeRelease(FMOD.Studio.EventInstance inst)
    {
        // Untrack runs before the user data is cleared, because it finds the record through that
        // handle.
        if (Singleton<FmodSfxPool>.Instance != null)
            Singleton<FmodSfxPool>.Instance.Untrack(inst);

        inst.getUserData(out var userData);
        if (userData != IntPtr.Zero)
        {
            var handle = (System.Runtime.InteropServices.GCHandle)userData;
            if (handle.IsAllocated)
                handle.Free();

            inst.setUserData(IntPtr.Zero); // 실수 방지
        }

        if (!inst.isValid()) return;

        // Stops at once; release then lets FMOD free the instance, and clearHandle makes this
        // local struct copy invalid.
        inst.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        inst.release();
        inst.clearHandle();
    }

    // FMOD 콜백 내에서 UnityEngine 스레드 위반
    public void EnqueueMainThread(Action a)
    {

        // Null actions and anything posted after quitting starts are dropped.
        if (_isQuitting || a == null) return;
        _mainThread.Enqueue(a);
    }


    /// <summary>
    /// Each frame: refresh the distance volume of active sounds while the player exists, untrack
    /// invalid ones, then run queued callback work. The queue drains after the loop, so a Return
    /// issued by a callback never changes _active during enumeration.
    /// </summary>
    private void Update()
    {
        var pm = Singleton<GameManager>.Instance;
        var player = pm != null ? pm.PlayerStateMachine?.transform : null;

        if (player != null)
        {
            foreach (var si in _active)
            {
                var inst = si.Inst;

                if (!inst.isValid()) { _toRemove.Add(si); continue; }
                // Paused sounds, and ones whose transform is gone or destroyed, keep their last
                // volume.
                if (si.Src == null || si.IsPaused) continue;
                float d = Vector3.Distance(si.OnceAttach ? si.StartPosition : si.Src.position, player.position);

                // Out of range the clamp gives full attenuation, so the volume is 0.
                var attenuation = Mathf.Clamp01(d / Mathf.Max(0.0001f, si.MaxDist));
                float volume01 = 1f - attenuation;
                if (si.Pid.HasValue)
                {
                    inst.setParameterByID(si.Pid.Value, volume01);
                }
                else
                {
                    inst.setParameterByName("Distance_Volume", volume01);
                }
            }

            if (_toRemove.Count > 0)
            {
                // This only drops the records from tracking; they are not pushed back onto any
                // pool's stack.
                for (int i = 0; i < _toRemove.Count; i++) Untrack(_toRemove[i].Inst);
                _toRemove.Clear();
            }
        }

        while (_mainThread.TryDequeue(out var a))
        {
            if (a == null) continue;
            // Each action runs in its own try, so one failing action does not stop the rest; its
            // exception is discarded.
            try
            {
                a();
            }
            catch (System.Exception) { }
        }
    }

    /// <summary>
    /// Sets the SFX bus to the given volume times the master volume, e.g. 0.5 × 0.8 = 0.4.
    /// </summary>
    public void SetSFXVolume(float volume)
    {
        // 마스터 볼륨
        FMODUnity.RuntimeManager.GetBus("bus:/SFX").setVolume(volume * Singleton<GameManager>.Instance.GameSettingManager.GetMasterVolume());
    }

    /// <summary>
    /// Pauses every unpaused sound borrowed for transform; ResumeSounds mirrors it and resumes only
    /// sounds whose IsPaused flag is set.
    /// </summary>
    public void PauseSounds(Transform transform)
    {
        if (transform == null) return;
        if (_byTransform.TryGetValue(transform, out var set))
        {
            foreach (var soundInfo in set)
            {
                var inst = soundInfo.Inst;
                if (inst.isValid() && !soundInfo.IsPaused)
                {
                    inst.setPaused(true);
                    soundInfo.IsPaused = true;
                }
            }
        }
    }

    public void ResumeSounds(Transform transform)
    {
        if (transform == null) return;
        if (_byTransform.TryGetValue(transform, out var set))
        {
            foreach (var soundInfo in set)
            {
                var inst = soundInfo.Inst;
                if (inst.isValid() && soundInfo.IsPaused)
                {
                    inst.setPaused(false);
                    soundInfo.IsPaused = false;
                }
            }
        }
    }

    /// <summary>
    /// Pauses all active non-UI sounds; ResumeAllSfx then resumes every paused active sound,
    /// including ones paused per transform by PauseSounds.
    /// </summary>
    public void PauseAllSfx()
    {

        foreach (var soundInfo in _active)
        {
            if (soundInfo.isUISound) continue;
            var inst = soundInfo.Inst;
            if (inst.isValid() && !soundInfo.IsPaused)
            {
                inst.setPaused(true);
                soundInfo.IsPaused = true;
            }
        }
    }

    public void ResumeAllSfx()
    {
        foreach (var soundInfo in _active)
        {
            var inst = soundInfo.Inst;
            if (inst.isValid() && soundInfo.IsPaused)
            {
                inst.setPaused(false);
                soundInfo.IsPaused = false;
            }
        }
    }

    /// <summary>
    /// Sets _isQuitting first so stop callbacks fired by these releases queue nothing, then
    /// releases every in-use and pooled instance and clears all tracking. inUse is copied because
    /// SafeRelease removes records from it.
    /// </summary>
    private void OnApplicationQuit()
    {
        _isQuitting = true;
        try
        {
            foreach (var item in _pools)
            {
                var pool = item.Value;
                var inUse = new List<SoundInfo>(pool.inUse);
                for (int i = 0; i < inUse.Count; i++)
                {
                    var g = inUse[i];
                    if (g != null && g.Inst.isValid())
                        SafeRelease(g.Inst);
                }
                while (pool.stack.Count > 0)
                {
                    var g = pool.stack.Pop();
                    if (g != null && g.Inst.isValid())
                        SafeRelease(g.Inst);
                }
                pool.inUse.Clear();
            }
            _active.Clear();
            _byTransform.Clear();
            _toRemove.Clear();
            while (_mainThread.TryDequeue(out _)) { }
        }
        catch (System.Exception) { }
    }
}
