/*
 * A bobbing balloon. When a hit is accepted, it gives the player stamina, notifies the player
 * state machine and starts ResetRoutine. That routine waits for the destroy animation to finish,
 * hides the sprite and makes the collider a trigger. It then waits ResetTime real seconds and
 * fades back in over fadeinTime before collisions return. isResetting rejects further hits for the
 * whole time.
 */
using System.Collections;
using UnityEngine;

public class ShurikenBalloon : ObjectInGameEntity
{
    [Header("재생성 시간 + 페이드 인 시간 한 값이 ")]
    [Header("총 재생성 시간으로 봐야함")]
    [Header("재생성 시간")] public float ResetTime;
    [Header("fadein 시간")] public float fadeinTime = 0.5f;
    [FoldoutGroup("initialize")][SerializeField] private SpriteRenderer spriteRenderer;
    [FoldoutGroup("initialize")][SerializeField] private Collider2D collider2D;
    [FoldoutGroup("initialize")][SerializeField] private Animator animator;
    public float moveSpeed = 3f;
    public float moveDistance = 0.3f;
    public float addStamina = 20f;

    protected override float MaximumHealth { get; }

    private Color color;
    private bool isResetting;

    void Start()
    {
        color = spriteRenderer.color;
        // The position is captured once; FixedUpdate rewrites the position around it every physics
        // step, so moving the transform elsewhere is overwritten.
        startPosition = transform.position;
    }
    
    Vector3 startPosition;

    void FixedUpdate()
    {
        // With moveDistance 0.3 the offset runs from -0.3 to +0.3; moveSpeed 3 gives one full bob
        // every 2π/3, about 2.09 seconds.
        float offset = Mathf.Sin(Time.timeSinceLevelLoad * moveSpeed) * moveDistance;
        transform.position = startPosition + new Vector3(0, offset, 0);
    }

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Hits are refused while the reset routine runs, so one pop grants stamina once.
        if (isResetting) return false;
        isResetting = true;
        PlayerStateMachine playerStateMachine = Singleton<GameManager>.Instance.PlayerStateMachine;
        playerStateMachine.PlayerRunTimeData.AddStamina(addStamina);
        playerStateMachine.OnShurikenBalloonUp();
        StartCoroutine(ResetRoutine());
        return true;
    }

    IEnumerator ResetRoutine()
    {
        animator.SetTrigger("destroy");
        // This waits out the transition so that the state info below describes the destroy state
        // and not the one being left.
        while (animator.IsInTransition(0) == true)
        {
            yield return null;
        }
        AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // This loops until the destroy clip is current and has played once through; if the
        // animator never reaches that state, the loop keeps waiting and isResetting stays true.
        while (animatorStateInfo.shortNameHash != Animator.StringToHash("Animation_Inari's Circle_Destroy")
               || animatorStateInfo.normalizedTime < 1f)
        {
            yield return null;
            animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
        }

        spriteRenderer.enabled = false;
        // As a trigger, the collider no longer blocks anything while the balloon is hidden.
        collider2D.isTrigger = true;
        // Realtime wait: ResetTime is not affected by the time scale, unlike the fade below.
        yield return new WaitForSecondsRealtime(ResetTime);
        spriteRenderer.enabled = true;
        float timer = 0;
        while (timer < fadeinTime)
        {
            // Alpha is timer / fadeinTime; with fadeinTime 0.5 and a 0.02 fixed step, the fade
            // takes 25 physics steps, and with fadeinTime 0 it is skipped.
            spriteRenderer.color = new Color(color.r, color.g, color.b, timer / fadeinTime);
            timer += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        // The colour captured in Start comes back, including its original alpha.
        spriteRenderer.color = color;
        collider2D.isTrigger = false;
        isResetting = false;


    }
}
