/*
 * Drives a two-layer bar through a per-instance material copy with Fill and BlendFill properties.
 * DeCreaseBar drops Fill at once and animates BlendFill down to it. FillBar raises BlendFill at
 * once and animates Fill up to it. Each picks a step callback and restarts the Timer coroutine;
 * while the object is inactive, a coroutine cannot start, so the bar snaps to the target through
 * SetBar instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSliderBarUI : MonoBehaviour
{
    [SerializeField] private Image HpSprite;
    [SerializeField] private float BlendTime;
    
    private float nowHp = 1;
    private float nowBlendHp = 1;

    private Coroutine timerRoutine = null;
    private System.Action<float> staminaAction;

    private Material UIBarMat = null;

    private void Awake()
    {
        // Copies the material so changing its floats affects only this bar, not other Images that
        // share the original.
        UIBarMat = new Material(HpSprite.material);
        HpSprite.material = UIBarMat;
        UIBarMat.SetFloat("Fill", 1);
    }

    public void FillBar(float hp)
    {
        UIBarMat.SetFloat("BlendFill", hp);
        nowBlendHp = hp;
            
        staminaAction = FillBlendBar;
        ActiveBar();
    }

    public void DeCreaseBar(float hp)
    {
        UIBarMat.SetFloat("Fill", hp);
        nowHp = hp;
        
        staminaAction = BlendBar;
        ActiveBar();
    }

    private void ActiveBar()
    {
        if(gameObject.activeInHierarchy)
        {
            if(staminaAction == BlendBar || staminaAction == FillBlendBar)
            {
                if (timerRoutine != null)
                {
                    StopCoroutine(timerRoutine);
                }

                timerRoutine = StartCoroutine(Timer(staminaAction));
            }
        }
        else
        {
            SetBar(staminaAction == FillBlendBar ? nowBlendHp : nowHp);
        }
    }

    internal void SetBar(float fill)
    {
        nowHp = fill;
        nowBlendHp = fill;
        UIBarMat.SetFloat("Fill", fill);
        UIBarMat.SetFloat("BlendFill", fill);
    }

    /// <summary>
    /// Passes the elapsed time to the step until it reaches BlendTime. The last step may overshoot,
    /// so the callbacks clamp to their target.
    /// </summary>
    private IEnumerator Timer(System.Action<float> blendCallBack)
    {
        float tempTime = 0;
        while (tempTime < BlendTime)
        {
            tempTime += Time.deltaTime;
            blendCallBack(tempTime);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    /// <summary>
    /// Each step subtracts a growing share of (1 - nowHp). With nowHp at 0.4 and BlendTime at 1,
    /// the step at 0.5 s removes 0.3. The result is clamped so BlendFill never drops below Fill.
    /// </summary>
    private void BlendBar(float time)
    {
        if (nowHp < nowBlendHp)
        {
            nowBlendHp -= Mathf.Lerp(0, 1 - nowHp, time / BlendTime);
            if (nowBlendHp < nowHp)
            {
                nowBlendHp = nowHp;
            }
            UIBarMat.SetFloat("BlendFill", nowBlendHp);
        }
    }

    /// <summary>
    /// Mirrors BlendBar: Fill rises by a share of (1 - nowHp) each step and is capped at BlendFill.
    /// </summary>
    private void FillBlendBar(float time)
    {
        if (nowHp < nowBlendHp)
        {
            nowHp += Mathf.Lerp(0, 1 - nowHp, time / BlendTime);
            if (nowHp > nowBlendHp)
            {
                nowHp = nowBlendHp;
            }
            UIBarMat.SetFloat("Fill", nowHp);
        }
    }
}
