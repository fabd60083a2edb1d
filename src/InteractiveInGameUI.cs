/*
 * Shows and hides an in-world interaction prompt through animator triggers. Its GameObject is
 * deactivated only after the hide animation has played.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Object.Animation;
using UnityEngine;
using UnityEngine.Serialization;

public class InteractiveInGameUI : MonoBehaviour
{
    private float fixedWorldXScale = 1f;
    [SerializeField] private Animator animator;
    [SerializeField] private LocalizedTextMesh textUI;

    public void SetTrigger(bool isActive)
    {
        // Cancels any pending delayed deactivation, so turning the prompt back on right after
        // turning it off does not disable it partway through showing.
        StopAllCoroutines();

        if (!isActive)
        {
            animator.SetTrigger(GetAnimationParameter.InteractUiOff);
            StartCoroutine(DisableAfterAnimation());
        }
        else
        {
            gameObject.SetActive(true);
            animator.SetTrigger(GetAnimationParameter.InteractUiOn);
        }
    }

    private IEnumerator DisableAfterAnimation()
    {
        // Waits one frame so the animator has entered the state started by the off trigger before
        // that state's length is read.
        yield return null; 
        
        AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        
        yield return new WaitForSeconds(stateInfo.length);
        
        gameObject.SetActive(false);
    }
}
