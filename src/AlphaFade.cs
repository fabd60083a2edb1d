/*
 * Fades a sprite to transparent through a shader float named "_Alpha", then deactivates the
 * object. The value is set per renderer with a MaterialPropertyBlock, so the shared material is
 * not changed. MakeFadeOut restarts any fade already running, and OnDisable sets alpha back to 1
 * so the object is fully visible when enabled again.
 */
using UnityEngine;

public class AlphaFade : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    private static readonly int AlphaProperty = Shader.PropertyToID("_Alpha");

    MaterialPropertyBlock _propBlock;
    Coroutine _fadeCoroutine;

    void Awake()
    {
        _propBlock = new MaterialPropertyBlock();
    }

    public void MakeFadeOut(float time)
    {
        if (_fadeCoroutine != null)
            StopCoroutine(_fadeCoroutine);

        _fadeCoroutine = StartCoroutine(FadeOutRoutine(time));
    }

    System.Collections.IEnumerator FadeOutRoutine(float time)
    {
        float elapsedTime = 0f;
        // Unscaled time keeps the fade running while Time.timeScale is 0. With time 2 and 0.5s
        // elapsed, alpha is 0.75. If time is zero or less, the loop is skipped and alpha goes
        // straight to 0.
        while (elapsedTime < time)
        {
            elapsedTime += Time.unscaledDeltaTime;
            float alpha = 1f - Mathf.Clamp01(elapsedTime / time);

            spriteRenderer.GetPropertyBlock(_propBlock);
            _propBlock.SetFloat(AlphaProperty, alpha);
            spriteRenderer.SetPropertyBlock(_propBlock);

            yield return null;
        }

        // Ensure alpha is set to 0 at the end
        spriteRenderer.GetPropertyBlock(_propBlock);
        _propBlock.SetFloat(AlphaProperty, 0f);
        spriteRenderer.SetPropertyBlock(_propBlock);

        gameObject.SetActive(false);
        _fadeCoroutine = null;
    }

    void OnDisable()
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.GetPropertyBlock(_propBlock);
            _propBlock.SetFloat(AlphaProperty, 1f);
            spriteRenderer.SetPropertyBlock(_propBlock);
        }
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }
    }
}
