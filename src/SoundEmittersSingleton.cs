/*
 * Generic singleton base that maps keys of type T to FMOD StudioEventEmitter components created on
 * its own GameObject from a serialized list. It also plays one-shot and held FMOD events for
 * player sounds. The emitter map is built lazily on the first lookup, so any accessor may be the
 * first caller. PlayLoopSound stores the last normalized animation time for each key and fires an
 * emitter when the animation crosses one of the given frames, including across a loop wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public abstract class SoundEmittersSingleton<T> : Singleton<SoundEmittersSingleton<T>>
{
    [Serializable]
    public class EmitterInfo
    {
        public T kind;
        public EventReference eventReference;
    }

    /// <summary>
    /// Duplicate kinds may appear here, but only the first entry for a kind gets an emitter.
    /// </summary>
    [SerializeField] private EmitterInfo[] infos;
    [SerializeField] private bool applyDistance = true;
    protected Dictionary<T, StudioEventEmitter> emitters;
    /// <summary>
    /// Last normalized time for each key. It is seeded with 1 on first use, so a key's first call
    /// can neither wrap nor fire.
    /// </summary>
    private Dictionary<T, float> previousNormalizedTimes = new Dictionary<T, float>();

    public StudioEventEmitter[] GetAllEmitters()
    {
        // Init allocates a fresh map and adds components, so it runs only while emitters is still
        // null.
        if (emitters == null)
            Init();

        return emitters.Values.ToArray();
    }

    public bool TryGetEmitter(T kind, out StudioEventEmitter emitter)
    {
        if (emitters == null)
            Init();
        
        if (emitters.ContainsKey(kind))
        {
            emitter = emitters[kind];
            return true;
        }
        
        emitter = null;
        return false;
    }

    private EventInstance wallDown;
    /// <summary>
    /// The instance is released right after start, so FMOD frees it once the event finishes and no
    /// handle is kept.
    /// </summary>
    public void PlayGetShurikenSound(float index)
    {
        var instance = RuntimeManager.CreateInstance("event:/SFX/Player/Player_Shuriken_Gauge");
        instance.setParameterByName("Player_Shuriken_Gauge", index);
        instance.start();
        instance.release();
    }

    /// <summary>
    /// The instance is kept in wallDown so ReleaseWallDownSound can stop it. Each call replaces the
    /// stored handle, and only the latest instance can be stopped that way.
    /// </summary>
    public void PlayWallDownSound(float index)
    {
        wallDown = RuntimeManager.CreateInstance("event:/SFX/Player/Player_Move/Player_Wall_Down");
        wallDown.setParameterByName("Player_Wall_Down", index);
        wallDown.start();
    }

    /// <summary>
    /// Stops with fade-out, sets the parameter to 1 and releases; this acts on the handle stored by
    /// the last PlayWallDownSound.
    /// </summary>
    public void ReleaseWallDownSound()
    {
        wallDown.stop(STOP_MODE.ALLOWFADEOUT);
        wallDown.setParameterByName("Player_Wall_Down", 1);
        wallDown.release();
    }
    
    /// <summary>
    /// Same lookup as TryGetEmitter, but it returns null for an unknown kind.
    /// </summary>
    public StudioEventEmitter GetEmitterOrNull(T kind)
    {
        if (emitters == null)
            Init();
        
        if (emitters.ContainsKey(kind))
        {
            return emitters[kind];
        }

        return null;
    }

    private void OnDestroy()
    {
        if (emitters != null)
        {
            // Emitters already destroyed compare false here and are skipped.
            foreach (var (_, emitter) in emitters)
            {
                if (emitter)
                {
                    emitter.Stop();
                }
            }
        }
    }

    private void Init()
    {
        emitters = new Dictionary<T, StudioEventEmitter>();
        foreach (EmitterInfo info in infos)
        {
            if (emitters.ContainsKey(info.kind))
            {
                continue;
            }

            // Emitters are added as components on this singleton's GameObject, so they are
            // attached to that object.
            StudioEventEmitter emitter = gameObject.AddComponent<StudioEventEmitter>();
            emitter.EventReference = info.eventReference;
            emitters[info.kind] = emitter;
        }
    }

    /// <summary>
    /// Plays the emitter for playerSound when the base-layer animation crosses one of the given
    /// frame indices since the previous call. Because it compares against the previous call, it has
    /// to run on every frame for each key.
    /// </summary>
    public void PlayLoopSound(PlayerStateMachine playerStateMachine, List<float> indices, T playerSound)
    {
        // 현재 애니메이션 정보 가져오기
        var stateInfo = playerStateMachine.Animator.GetCurrentAnimatorStateInfo(0);
        var clipInfos = playerStateMachine.Animator.GetCurrentAnimatorClipInfo(0);
        
        AnimationClip currentClip = null;
        if (clipInfos.Length > 0)
        {
            currentClip = clipInfos[0].clip;
        }

        if (currentClip)
        {
            // 애니메이션 길이와 프레임 레이트 계산
            int totalFrames = Mathf.RoundToInt(currentClip.frameRate * currentClip.length);

            // 이전 normalizedTime 저장용 값이 없으면 초기화
            if (!previousNormalizedTimes.ContainsKey(playerSound))
            {
                // With a previous value of 1, the non-wrapped test needs a target above 1, and
                // frame indices up to totalFrames never give one. Nothing fires until a real
                // previous time exists.
                previousNormalizedTimes[playerSound] = 1f;
            }

            // 현재 애니메이션 진행 비율 (0~1)
            float currentNormalizedTime = Mathf.Repeat(stateInfo.normalizedTime, 1f);
            float previousNormalizedTime = previousNormalizedTimes[playerSound];
            // A wrap is a drop in normalized time. For previous 0.9 and current 0.1, a target of
            // 0.95 fires (end of the old loop), 0.05 fires (start of the new one), and 0.5 does
            // not.
            bool wrapped = currentNormalizedTime < previousNormalizedTime && previousNormalizedTime < 1f;

            // 지정한 프레임에 도달했는지 확인
            foreach (float frame in indices)
            {
                // Frame indices become normalized times: at 30 fps and a length of 1 s,
                // totalFrames is 30 and frame 15 maps to 0.5.
                float targetNormalizedTime = frame / totalFrames;

                // 이전 프레임보다 작으면서, 현재 프레임보다 크면 트리거 (해당 루프에서만 실행)
                // A wrap back to the start covers both the end of the old loop and the start of the new one.
                if (wrapped
                    ? (previousNormalizedTime < targetNormalizedTime || currentNormalizedTime >= targetNormalizedTime)
                    : (previousNormalizedTime < targetNormalizedTime && currentNormalizedTime >= targetNormalizedTime))
                {
                    // An unknown kind gives null and plays nothing. If two indices are crossed in
                    // one call, the emitter plays twice.
                    var emitter = GetEmitterOrNull(playerSound);
                    emitter?.Play();
                }
            }
            // 이전 normalized 시간 업데이트
            previousNormalizedTimes[playerSound] = currentNormalizedTime;
        }
    }
}
