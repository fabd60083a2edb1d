/*
 * View that draws a presenter's value as an Image fill amount and eases it toward new targets with
 * SmoothDamp. When a SliderUI pushes an update, a change in CurrentValue / MaxValue larger than
 * 0.0001 starts a fill coroutine. An unchanged value snaps the fill, but only if no coroutine is
 * running. Only one fill coroutine runs at a time: a new target stops the previous one on the same
 * runner MonoBehaviour, and a finished coroutine clears its own handle.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SliderElement : View
{
    [SerializeField] public Image fillImage;
    [SerializeField] private Image background;
    
    /// <summary>
    /// Both are fractions from 0 to 1 of the fill image, and both start full.
    /// </summary>
    private float targetAmount = 1f;
    private float currentAmount = 1f;
    private float velocity = 0f;
    private bool isAnimating = false;
    private Coroutine animationCoroutine;
    private MonoBehaviour coroutineRunner;

    private const float KTargetThreshold = 0.0001f;
    private const float KCompletionThreshold = 0.001f;
    
    public override void OnUpdate<T>(T presenter)
    {
        base.OnUpdate(presenter);
        
        if (presenter is SliderUI sliderUI)
        {
            // A MaxValue of 0 or less gives an empty target instead of dividing by it; for
            // example, 30 of 120 gives 0.25.
            float newTarget = sliderUI.MaxValue > 0 ? 
                sliderUI.CurrentValue / sliderUI.MaxValue : 0f;
            
            
            if (Mathf.Abs(targetAmount - newTarget) > KTargetThreshold)
            {
                targetAmount = newTarget;
                // A changed target restarts the fill coroutine from the current amount, and it runs
                // the smoothing to its end.
                UpdateFillAmount(sliderUI.FillDamping);
            }
            // 코루틴이 실행 중이면 Update에서는 로직 스킵
            else if (animationCoroutine == null)
            {
                SetFillImmediate();
            }
        }
    }
    
    public void SetTargetAndAnimate(float newTarget, float dampingTime, MonoBehaviour runner = null)
    {
        targetAmount = newTarget;
        UpdateFillAmount(dampingTime, runner); 
    }
    
    public void UpdateFillAmount(float dampingTime, MonoBehaviour runner = null)
    {
        // Non-positive damping snaps straight to the target and stops any running animation.
        if (dampingTime <= 0)
        {
            SetFillImmediate();
            return;
        }
        
        // An explicit runner is remembered for later calls; without one, the GameManager instance
        // runs the coroutine.
        if (runner != null)
            coroutineRunner = runner;
        else if (coroutineRunner == null)
            coroutineRunner = GameManager.Instance;
        
        
        if (animationCoroutine != null)
        {
            // Stopping the old coroutine first keeps two loops from writing the fill and sharing
            // velocity at the same time.
            coroutineRunner.StopCoroutine(animationCoroutine);
            animationCoroutine = null;
        }
        
        // 새로운 애니메이션 시작
        animationCoroutine = coroutineRunner.StartCoroutine(AnimateFillAmount(dampingTime));
    }
    
    private void UpdateFillAmountInternal(float dampingTime)
    {
        currentAmount = Mathf.SmoothDamp(currentAmount, targetAmount, ref velocity, dampingTime);
        
        if (Mathf.Abs(currentAmount - targetAmount) < KCompletionThreshold)
        {
            currentAmount = targetAmount;
            velocity = 0;
            isAnimating = false;
        }
        
        fillImage.fillAmount = currentAmount;
    }
    
    private IEnumerator AnimateFillAmount(float dampingTime)
    {
        isAnimating = true;
        
        // SmoothDamp advances by Time.deltaTime each frame until the amount is within 0.001 of the
        // target. The loop then snaps exactly to the target and clears the handle, so OnUpdate can
        // snap again.
        while (Mathf.Abs(currentAmount - targetAmount) > KCompletionThreshold)
        {
            currentAmount = Mathf.SmoothDamp(currentAmount, targetAmount, ref velocity, dampingTime);
            fillImage.fillAmount = currentAmount;
            yield return null;
        }
        
        currentAmount = targetAmount;
        velocity = 0;
        isAnimating = false;
        fillImage.fillAmount = currentAmount;
        animationCoroutine = null;
    }

    public void SetFillImmediate()
    {
        // Without a known runner there is no coroutine to stop, since coroutines are only started
        // through the runner.
        if (animationCoroutine != null && coroutineRunner != null)
        {
            coroutineRunner.StopCoroutine(animationCoroutine);
            animationCoroutine = null;
        }
        
        currentAmount = targetAmount;
        // Velocity is reset so that a later animation starts from rest.
        velocity = 0;
        isAnimating = false;
        fillImage.fillAmount = currentAmount;
    }
}
