/*
 * Drives the player's dash visuals: a ten-point LineRenderer streak that shrinks away, and pooled
 * AlphaFade afterimages laid along a path. Initialize sizes the line, caches its widths, registers
 * the private coroutine runner with the GameManager's realtime coroutine manager, and starts
 * loading FadeOutProfile, whose dictionary feeds the pool before the base setup runs. CreateRange
 * places the line, spawns the afterimages and starts Distortion on that runner. MakeRunDustEffect
 * spawns run dust from the GameManager's effect pool whenever the looping clip crosses chosen
 * frames, and it remembers the last normalized time for each effect transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class PlayerRunTimeEffectManager : ObjectPooling<AlphaFade>
{
    [SerializeField]
    private LineRenderer lineRenderer;
    [SerializeField]
    private float Distortiontime;
    [SerializeField]
    private int AlphaIndex;
    [SerializeField]
    private float JustDogeFadeOutCount;

    private CustomCoroutine runner = new CustomCoroutine();
    private FadeOutEffectProfile fadeOutEffectProfile;
    private Vector3 playerStartPos;
    private int animIndex;
    private float angle;

    /// <summary>
    /// The original widths are cached because Distortion drives both widths to zero; each new
    /// streak restarts from these values.
    /// </summary>
    private float lineRenderStartWidth;
    private float lineRenderEndWidth;

    private Dictionary<int, float> previousNormalizedTimes = new Dictionary<int, float>();
    
    public override void Initialize(Transform transform)
    {
        this.parent = transform;
        // ChangeRange writes indices 9 down to 0 directly, so it depends on this count of 10.
        this.lineRenderer.positionCount = 10;
        this.lineRenderStartWidth = lineRenderer.startWidth;
        this.lineRenderEndWidth = lineRenderer.endWidth;
        Singleton<GameManager>.Instance.CustomCoroutineManager.AddRealtime(runner);
        Addressables.LoadAssetAsync<FadeOutEffectProfile>("FadeOutProfile").Completed += OnProfileLoaded;
    }
    private void OnProfileLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<FadeOutEffectProfile> handle)
    {
        if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
            fadeOutEffectProfile = handle.Result;
            // FadeoutAlphas becomes the pool's objectDictionary, so its keys are the names
            // MakeFadeOut pops, such as Normal and JustDoge.
            this.objectDictionary = fadeOutEffectProfile.FadeoutAlphas;
            base.Initialize(this.parent);
        }
        else
        {
            Debug.LogError("Failed to load EffectProfil from Addressables: " + handle.DebugName);
        }
    }
    public void CreateRange(Vector3 startPos, Vector3 endPos, bool unscaledTime = false)
    {
        playerStartPos = startPos;

        ChangeRange(startPos, endPos);
        MakeFadeOutStartEnd(startPos, endPos);
        runner.StartCoroutine(Distortion(playerStartPos, endPos, unscaledTime));
    }

    public void MakeFadeOutStartEnd(Vector3 startPos, Vector3 endPos)
    {
        Vector3 direction = (endPos - startPos).normalized;
        angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // A leftward move mirrors the afterimage. For example, start (0,0) to end (-2,0) gives
        // angle 180, so MakeFadeOut applies scale x -1 and rotation 360, a left-facing image lying
        // level.
        bool isFlip = endPos.x < startPos.x;
        float interval = 1f / AlphaIndex;

        // The loop is inclusive, so AlphaIndex + 1 afterimages are made, from the eased position
        // for 0 to the one for 1; each gets half its eased progress as its fade time.
        for(int i = 0; i <= AlphaIndex; i++)
        {
            float progress = VelvaBex.RunTime.Graph.EaseOutQuart(i * interval, 5f);
            Vector3 position = Vector3.Lerp(startPos, endPos, progress);
            
            // 잔상 생성
            MakeFadeOut(position, "Normal", angle, progress * 0.5f, isFlip);
        }
    }

    private void ChangeRange(Vector3 startPos, Vector3 endPos)
    {
        Vector3 direction = (endPos - startPos).normalized;
        float distance = Vector3.Distance(startPos, endPos);
        // Spacing is distance / 9, so for a path 9 units long each point sits 1 unit further back
        // from endPos.
        for (int i = 9; i >= 0; --i)
        {
            // Point 9 lands on the start and point 0 on the end itself.
            lineRenderer.SetPosition(i, endPos - direction * ((distance / (lineRenderer.positionCount - 1)) * i));
        }
    }

    private IEnumerator Distortion(Vector3 startPos, Vector3 endPos, bool unscaledTime = false)
    {
        float elapsedTime = 0f;
        float startwidth = lineRenderStartWidth;
        float endtwidth = lineRenderEndWidth;
        int frameCount = 0;
        while (elapsedTime < Distortiontime)
        {
            // Unscaled time lets the streak shrink at normal speed while the game is slowed or
            // paused.
            elapsedTime += unscaledTime ? Time.unscaledDeltaTime  : Time.deltaTime;
            // Mathf.Lerp clamps its ratio to 0..1, so widths never go below zero or above the
            // cached starting widths.
            float ratio = VelvaBex.RunTime.Graph.EaseInCubic(elapsedTime / Distortiontime);
            float startLength = Mathf.Lerp(startwidth, 0, ratio);
            float endLength = Mathf.Lerp(endtwidth, 0, ratio);
            lineRenderer.startWidth = startLength;
            lineRenderer.endWidth = endLength;
            
            if(unscaledTime)
                yield return MyWaitForUpdateUnscaledTime.Get();
            else
                yield return MyWaitForUpdate.Get();

            frameCount++;
        }

        // Once the streak has shrunk, every point is moved to the origin, which collapses the line
        // until ChangeRange positions it again.
        for (int i = 0; i < lineRenderer.positionCount; i++)
        {
            lineRenderer.SetPosition(i, Vector3.zero);
        }
    }

    // name은 prefab 이름
    public void MakeFadeOut(Vector3 position, string name, float angle, float time, bool isFlip)
    {
        AlphaFade obj = Pop(name);

        obj.MakeFadeOut(time);
        obj.transform.position = position;
        obj.transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1);
        obj.transform.localEulerAngles = new Vector3(0, 0, angle + (isFlip ? 180 : 0));
    }

    /// <summary>
    /// This overload sets only position and mirroring and leaves whatever rotation the popped
    /// object already has.
    /// </summary>
    public void MakeFadeOut(Vector3 position, string name, float time, bool isFlip)
    {
        AlphaFade obj = Pop(name);

        obj.MakeFadeOut(time);
        obj.transform.position = position;
        obj.transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1);
    }
    public void MakeJustDogeFadeOutStartEnd(Vector3 startPos, Vector3 endPos)
    {
        Vector3 direction = (endPos - startPos).normalized;
        float distance = Vector3.Distance(startPos, endPos);
        // The distance is divided by JustDogeFadeOutCount and rounded to give the step count. For
        // example, 10 units with a count of 2 gives 5 steps, an interval of 0.2, and six
        // afterimages for i = 0..5.
        distance = distance / JustDogeFadeOutCount;
        angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        bool isFlip = endPos.x < startPos.x;
        // Max(1, …) keeps the interval finite when rounding gives 0; the loop then runs once and
        // places a single afterimage at startPos.
        float interval = 1f / Mathf.Max(1, Mathf.RoundToInt(distance));
        for (int i = 0; i <= Mathf.RoundToInt(distance); i++)
        {
            // Raising to 1.8 bunches afterimages toward the start: the second of six sits at about
            // 5.5% of the path. Fade time scales the same way, from 0 at the start to 1.5 at the
            // end.
            float a = Mathf.Pow(i * interval, 1.8f);
            Vector3 position = Vector3.Lerp(startPos, endPos, a);
            float time = a * 1.5f;
            MakeFadeOut(position, "JustDoge", angle, time, isFlip);
        }
    }

    public void MakeRunDustEffect(Animator ani, Transform effPos, List<int> targetFrames)
    {
        AnimatorStateInfo stateInfo = ani.GetCurrentAnimatorStateInfo(0);
        AnimatorClipInfo[] clipInfo = ani.GetCurrentAnimatorClipInfo(0);
        if (clipInfo.Length == 0)
        {
            return;
        }
        AnimationClip clip = clipInfo[0].clip;
        // Total frames are frame rate times length, rounded; 12 fps over 1 second gives 12, so
        // target frame 3 maps to normalized time 0.25.
        int totalFrames = Mathf.RoundToInt(clip.frameRate * clip.length);
        
        int uniqueId = effPos.GetInstanceID();
        if (!previousNormalizedTimes.ContainsKey(uniqueId))
        {
            // Starting at 1 means the first call can neither count as a wrap nor pass the
            // before-target test, so no dust spawns until a second call.
            previousNormalizedTimes[uniqueId] = 1f;
        }

        // Repeat keeps only the fractional part of a looping state's normalized time, so 2.3
        // becomes 0.3.
        float currentNormalizedTime = Mathf.Repeat(stateInfo.normalizedTime , 1.0f);
        float previousNormalizedTime = previousNormalizedTimes[uniqueId];
        // A wrap is a drop between calls, such as 0.9 to 0.1. A target of 0.95 then fires because
        // it was passed before the loop ended, and 0.05 fires because it was passed after.
        bool wrapped = currentNormalizedTime < previousNormalizedTime && previousNormalizedTime < 1f;
        foreach (int targetFrame in targetFrames)
        {
            float targetNormalizedTime = targetFrame / (float)totalFrames;

            // 이전 프레임에서 이펙트를 발생시키지 않았고, 현재 프레임에서 이펙트를 발생시켜야 하는 경우
            // A wrap back to the start covers both the end of the old loop and the start of the new one.
            if (wrapped
                ? (previousNormalizedTime < targetNormalizedTime || currentNormalizedTime >= targetNormalizedTime)
                : (previousNormalizedTime < targetNormalizedTime && currentNormalizedTime >= targetNormalizedTime))
            {
                Component clone = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_Player_Run");
                clone.transform.position = effPos.position;
                // The dust is mirrored by the player's facing, taken from the GameManager's player
                // state machine rather than from effPos.
                clone.transform.localScale = new Vector3(Singleton<GameManager>.Instance.PlayerStateMachine.GetFaceDirection(), 1, 1);
            }
        }

        // Times are stored per effect transform, so several callers track their own animations
        // independently; the dictionary keeps one entry for every transform ever passed.
        previousNormalizedTimes[uniqueId] = currentNormalizedTime;
    }
}
