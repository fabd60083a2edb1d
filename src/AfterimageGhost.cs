/*
 * Fades a sprite's alpha from startAlpha along alphaOverLife over life seconds in a coroutine
 * started on enable, then destroys its GameObject. The fade can end early when killWhenOffscreen
 * is set and the object leaves a camera's padded viewport. OnDestroy reports to whoever set
 * OnGhostDestroyed, which is how the emitter drops the ghost from its list.
 */
using System;
using System.Collections;
using UnityEngine;

public class AfterimageGhost : MonoBehaviour
{
    [Header("Refs")]
    public SpriteRenderer sr;

    [Header("Life")]
    public float life = 0.2f;
    [Range(0f, 1f)] public float startAlpha = 0.7f;
    public AnimationCurve alphaOverLife = AnimationCurve.EaseInOut(0, 1, 1, 0);
    public bool useUnscaledTime;

    [Header("Offscreen Culling (선택)")]
    public bool killWhenOffscreen;
    public Camera cullCamera;
    [Range(-0.5f, 0.5f)] public float cullPadding = 0.05f;

    public Action<AfterimageGhost> OnGhostDestroyed;
    
    Coroutine _fadeCo;
    
    void OnEnable()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        _fadeCo = StartCoroutine(Fade());
    }

    public void ForceKill()
    {
        if (_fadeCo != null) StopCoroutine(_fadeCo);
        // Unity's overloaded null check is false once this component has been destroyed, so a
        // repeated kill does not call Destroy again.
        if (this != null) Destroy(gameObject);
    }
    
    IEnumerator Fade()
    {
        var c = sr.color;
        c.a = startAlpha;
        sr.color = c;

        float t = 0f;
        
        // The camera is resolved once when the fade starts; a later change to Camera.main is not
        // seen.
        var cam = cullCamera != null ? cullCamera : Camera.main;

        // With life 0 or less, the loop never runs and the ghost is destroyed on the spot.
        while (t < life)
        {
            float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            t += dt;

            if (killWhenOffscreen && cam != null)
            {
                var vp = cam.WorldToViewportPoint(transform.position);
                float p = cullPadding;
                if (vp.z < 0f || vp.x < -p || vp.x > 1f + p || vp.y < -p || vp.y > 1f + p)
                    break;
            }

            // With life 0.2 and t 0.1, u is 0.5; the default EaseInOut curve gives 0.5 there, so
            // the alpha is 0.7 × 0.5 = 0.35.
            float u = Mathf.Clamp01(t / life);
            c.a = startAlpha * alphaOverLife.Evaluate(u);
            sr.color = c;

            yield return null;
        }
        // 수명이 다했거나, 화면 밖으로 나가서 break 된 경우 파괴
        if (this != null) Destroy(gameObject);
    }
    
    void OnDestroy()
    {
        OnGhostDestroyed?.Invoke(this);
        // The callback is cleared so it cannot fire twice.
        OnGhostDestroyed = null;
    }
}
