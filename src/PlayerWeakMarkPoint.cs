using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.U2D;

public class PlayerWeakMarkPoint : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer[] spriteRenderers;

    [SerializeField]
    float fadeInTime;
    
    [SerializeField]
    float fadeOutTime = 0.5f;
    
    [SerializeField]
    float disappearFadeTime = 0.2f;
    
    float alphaTransition;

    bool fadingOut;

    public bool ActiveSelf => gameObject.activeSelf;
    /// <summary>
    /// Turns the marker on with a fade from transparent, or off either at once or after a fade.
    /// Calls that ask for the state it already has do nothing; an off request while fading out is
    /// one of them.
    /// </summary>
    public void SetActivate(bool value, bool immediate = false)
    {
        if (value != ActiveSelf || (value && fadingOut))
        {
            if (value)
            {
                fadingOut = false;
                gameObject.SetActive(true);
                foreach (var spriteRenderer in spriteRenderers) {
                    spriteRenderer.DOKill();
                    // Alpha is forced to 0 before the fade so a reactivated marker always starts
                    // invisible, whatever alpha a previous fade left behind.
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0f);
                    spriteRenderer.DOFade(1f, fadeInTime);
                }
            }
            else
            {
                if (immediate)
                {
                    gameObject.SetActive(false);
                }
                else if (!fadingOut)
                {
                    fadingOut = true;
                    foreach (var spriteRenderer in spriteRenderers) {
                        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1f);
                        // Each renderer's tween deactivates the object when it completes, so with
                        // several renderers SetActive(false) runs once per renderer.
                        spriteRenderer.DOFade(0f, disappearFadeTime).OnComplete(() => { gameObject.SetActive(false); });
                    }
                }
            }
        }
    }
}
