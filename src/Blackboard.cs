/*
 * Abstract shared state for a boss's behaviour tree. It records the current and previous pattern
 * nodes and counts successful patterns. It lets gameplay code interrupt the running node through a
 * named branch trigger. It times the current animation from the last trigger change, and it
 * mirrors the graphics object.
 */
using FMODUnity;
using UnityEngine;

public abstract class Blackboard : BossInGameEntity
{
    /// <summary>
    /// The coroutine host on which the tree runs; SetBranchTrigger and SkipAndNextNode stop its
    /// latest coroutine.
    /// </summary>
    public CustomCoroutine Runner { get; private set; }  = new CustomCoroutine();
    public NodeBT CurrentNode { get; set; }

    public NodeBT BeforeNode { get; set; }

    [FoldoutGroup("래퍼런스")]
    public GameObject GFXObject;

    [FoldoutGroup("래퍼런스")]
    public Animator Animator;

    public string BranchTrigger { get; private set; } = "";

    public int PatternIndex { get; protected set; } = 0;

    protected float currentClipLength;

    protected float elapsedTime;

    /// <summary>
    /// Each new pattern shifts the old current node into BeforeNode.
    /// </summary>
    public virtual void OnPatternStart(NodeBT node)
    {
        BeforeNode = CurrentNode;
        CurrentNode = node;
    }

    public virtual void OnPatternSuccess()
    {
        PatternIndex++;
    }

    /// <summary>
    /// Records the trigger, then pauses the current node and stops the runner's latest coroutine.
    /// CurrentNode must already have been set by OnPatternStart, or the call throws.
    /// </summary>
    public void SetBranchTrigger(string trigger)
    {
        BranchTrigger = trigger;
        CurrentNode.Pause();
        Runner.StopBeforeCoroutine();
    }
    /// <summary>
    /// Does the same as SetBranchTrigger but leaves the trigger unchanged, so the tree simply moves
    /// on.
    /// </summary>
    public void SkipAndNextNode()
    {
        CurrentNode.Pause();
        Runner.StopBeforeCoroutine();
    }

    public void ClearBranchTrigger()
    {
        BranchTrigger = null;
    }

    /// <summary>
    /// Resetting elapsedTime makes the frame index and the end check measure from this trigger.
    /// </summary>
    public void ChangeAnimation(int AnimationHashInt)
    {
        Animator.SetTrigger(AnimationHashInt);
        elapsedTime = 0;
    }

    private void Update()
    {
        elapsedTime += Time.deltaTime;
    }

    /// <summary>
    /// Derives the frame from elapsedTime and wraps it at the clip's length. For a 1 s clip at 30
    /// fps and speed 1, the frame time is 1/30 s: 0.5 s gives frame 15, and 1.2 s gives 36 % 30 =
    /// 6. It requires layer 0 to be playing at least one clip.
    /// </summary>
    public int GetCurrentAnimationFrame()
    {
        AnimatorStateInfo stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
        AnimationClip clip = Animator.GetCurrentAnimatorClipInfo(0)[0].clip;

        float frameRate = clip.frameRate;
        float totalFrames = clip.length * frameRate;
        float frameDuration = 1.0f / stateInfo.speed / frameRate;
        int frameIndex = Mathf.FloorToInt((elapsedTime / frameDuration) % totalFrames);

        return frameIndex;
    }

    public float GetCurrentAnimationLength()
    {
        int layerIndex = 0;
        var length = Animator.GetCurrentAnimatorStateInfo(layerIndex).length;

        return length;
    }

    /// <summary>
    /// Compares the time since the last ChangeAnimation with the current state's length on layer 0.
    /// </summary>
    public bool CheckAnimationEnd()
    {
        currentClipLength = GetCurrentAnimationLength();

        if (elapsedTime > currentClipLength)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Mathf.Sign returns 1 for zero, so a direction of 0 leaves the graphics unmirrored.
    /// </summary>
    public void Flip(float direction)
    {
        var sign = Mathf.Sign(direction);
        Flip(sign < 0);
    }

    /// <summary>
    /// Keeps the size of the x scale and sets only its sign, then lets subclasses follow the change
    /// through CheckFlip.
    /// </summary>
    public void Flip(bool FlipX)
    {
        Vector3 xScale = GFXObject.transform.localScale;
        xScale.x = Mathf.Abs(xScale.x) * (FlipX ? -1 : 1);
        GFXObject.transform.localScale = xScale;
        CheckFlip();
    }

    public virtual void CheckFlip()
    {

    }
}

/// <summary>
/// A serializable holder for one teleport position.
/// </summary>
[System.Serializable]
public class EliteTeleportInfo
{
    public Vector2 Position;
}
