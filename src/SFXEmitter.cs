/*
 * Generic base for typed sound players. Init turns the profile's type-to-event entries into one
 * StudioEventEmitter component per type, used here only as a store of event references. PlaySound
 * creates a fresh, unpooled FMOD instance from that reference, places it at the transform, applies
 * the SFX volume and starts it; for events with a known length, a DOTween delayed call stops and
 * releases it after that length and updates Distance_Volume on each tween update. PlayLoopSound
 * calls PlaySound when an animation crosses given frames, and StopSound stops and releases an
 * instance.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class SFXEmitter<T, T2> : MonoBehaviour
{
    /// <summary>
    /// Last normalized clip time per sound type, so every transform played through this emitter
    /// with the same type shares one entry.
    /// </summary>
    private Dictionary<T, float> previousNormalizedTimes = new Dictionary<T, float>();
    public T2 Profile;
    /// <summary>
    /// Filled by Init; until then GetEmitter returns null and PlaySound does nothing.
    /// </summary>
    protected Dictionary<T, StudioEventEmitter> emitters;
    
    private static Dictionary<Transform, List<EventInstance>> stoppableSounds = new Dictionary<Transform, List<EventInstance>>();

    protected abstract void Start();
    protected abstract IEnumerable<KeyValuePair<T, EventReference>> GetSoundEntries(T2 profile);
    /// <summary>
    /// Returns the started instance, or default when the type has no emitter.
    /// </summary>
    public EventInstance PlaySound(T type, Transform _transform, bool canPlayOnDead = false, bool isAttach = true)
    {
        var emitter = GetEmitter(type);
        if (emitter)
        {
            var soundInstance = RuntimeManager.CreateInstance(emitter.EventReference);

            if (isAttach)
            {
                // With isAttach the instance follows the transform; otherwise only the position
                // set below, taken once, applies.
                RuntimeManager.AttachInstanceToGameObject(soundInstance, _transform, false);
            }
            soundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(_transform.position));
            float vol = Singleton<GameManager>.Instance.GameSettingManager.GetSFXVolume();
            // The SFX volume is applied per instance, read from the game settings at play time.
            soundInstance.setVolume(vol);
            soundInstance.start();
            soundInstance.getDescription(out var eventDescription);
            eventDescription.getMinMaxDistance(out var _, out var maxDistance);
            eventDescription.getLength(out var eventLength);

            // The length is in milliseconds, e.g. 1500 becomes 1.5 s. A length of 0 skips the
            // tween below, so that instance keeps playing until StopSound is called with the
            // returned instance.
            float eventLengthInSeconds = eventLength > 0 ? (float)eventLength / 1000f : 0f;

            bool hasDistanceParam = eventDescription.getParameterDescriptionByName("Distance_Volume", out _) == FMOD.RESULT.OK;

            if (eventLengthInSeconds > 0)
            {
                Tween callbackTween = null;
                // The true argument runs the delay on unscaled time, so the game's time scale does
                // not shorten or stretch it.
                callbackTween = DOVirtual.DelayedCall(eventLengthInSeconds, () =>
                {
                    if (soundInstance.isValid())
                    {
                        StopSound(_transform, soundInstance, false);
                    }
                }, true).OnUpdate(() =>
                {
                    // The tween ends early once the instance stops or becomes invalid. A stopped
                    // instance is stopped and released here instead of by the delayed stop.
                    if (!soundInstance.isValid())
                    {
                        callbackTween.Kill();
                        return;
                    }

                    if (soundInstance.getPlaybackState(out var playbackState) != FMOD.RESULT.OK || playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED)
                    {
                        StopSound(_transform, soundInstance, false);
                        callbackTween.Kill();
                        return;
                    }

                    if (!hasDistanceParam) return;

                    // The player transform is read on every update, so a player must exist while
                    // these tweens run.
                    var player = GameManager.Instance.PlayerStateMachine.transform;

                    float distance = Vector3.Distance(_transform.position, player.position);
                    // Volume falls linearly with distance, e.g. maxDistance 20 and distance 5 give
                    // 0.75; beyond maxDistance the clamp gives 0.
                    float normalizedValue = Mathf.Clamp01(1 - distance / maxDistance);

                    soundInstance.setParameterByName("Distance_Volume", normalizedValue, false);
                });

            }
            return soundInstance;
        }

        return default;
    }

    /// <summary>
    /// Drops the instance from the stoppable list if it is there, stops it only if it is not
    /// already stopped, then releases it so FMOD frees it once it finishes.
    /// </summary>
    public void StopSound(Transform _transform, EventInstance _instance, bool allowFadeOut = false)
    {
        if(stoppableSounds.TryGetValue(_transform, out var sounds))
        {
            if(sounds.Remove(_instance) && sounds.Count == 0)
            {
                stoppableSounds.Remove(_transform);
            }
        }

        if (_instance.isValid())
        {
            _instance.getPlaybackState(out var playbackState);
            if (playbackState != FMOD.Studio.PLAYBACK_STATE.STOPPED)
            {
                _instance.stop(allowFadeOut ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            _instance.release();
        }
    }

    /// <summary>
    /// Plays the type's sound each time the layer-0 clip crosses one of the frame indices; nothing
    /// plays unless there is both an emitter for the type and a transform.
    /// </summary>
    public void PlayLoopSound(Animator _animator, List<float> _indices, T _soundType, Transform _transform = null)
    {
        var stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
        var clipInfo = _animator.GetCurrentAnimatorClipInfo(0);
        AnimationClip currentClip = null;

        if (clipInfo.Length > 0)
            currentClip = clipInfo[0].clip;

        if (currentClip)
        {
            int totalFrames = Mathf.RoundToInt(currentClip.frameRate * currentClip.length);
            previousNormalizedTimes.TryAdd(_soundType, 1.0f);

            float currentNormalizedTime = Mathf.Repeat(stateInfo.normalizedTime, 1.0f);
            float previousNormalizedTime = previousNormalizedTimes[_soundType];
            // On the first call the stored 1.0 makes wrapped true, and the previous < 1.0 check
            // below keeps that call silent; a real wrap such as 0.95 then 0.05 fires a trigger at
            // 0 through the second half of the or.
            bool wrapped = currentNormalizedTime < previousNormalizedTime;

            foreach (float index in _indices)
            {
                float triggerNormalized = index / totalFrames;

                if (wrapped
                    ? previousNormalizedTime < 1.0f && (triggerNormalized > previousNormalizedTime || triggerNormalized <= currentNormalizedTime)
                    : previousNormalizedTime < triggerNormalized && currentNormalizedTime >= triggerNormalized)
                {
                    if(GetEmitter(_soundType) && _transform)
                        PlaySound(_soundType, _transform, false, true);
                }
            }
            previousNormalizedTimes[_soundType] = currentNormalizedTime;
        }
    }

    /// <summary>
    /// Builds the emitters map, adding a StudioEventEmitter to this GameObject for the first entry
    /// of each type; later entries with the same type are ignored.
    /// </summary>
    protected virtual void Init(T2 profile, float distance = 60f)
    {
        emitters = new Dictionary<T, StudioEventEmitter>();

        foreach (var entry in GetSoundEntries(profile))
        {

            if (!emitters.ContainsKey(entry.Key))
            {
                var newEmitter = gameObject.AddComponent<StudioEventEmitter>();
                newEmitter.EventReference = entry.Value;
                emitters[entry.Key] = newEmitter;
            }
        }
    }

    private StudioEventEmitter GetEmitter(T type)
    {
        if (emitters == null || emitters.Count <= 0) return null;
        if (emitters.ContainsKey(type))
            return emitters[type];
        return null;
    }

}
