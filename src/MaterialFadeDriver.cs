/*
 * Drives a shader's _FadeAmount from the inspector slider by giving this object its own material
 * copy and writing the value to it every frame. It runs in edit mode as well as in play mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
[DisallowMultipleComponent]
public class MaterialFadeDriver : MonoBehaviour
{
    [Range(0f, 1f)] public float fadeAmount = 1f;

    private Material runtimeMaterial;
    /// <summary>
    /// The property ID is looked up once and reused by every SetFloat call.
    /// </summary>
    private static readonly int FadeAmountID = Shader.PropertyToID("_FadeAmount");

    void Start()
    {
        InitMaterial();
        ApplyFade();
    }

    void Update()
    {
        ApplyFade();
    }

    private void InitMaterial()
    {
        // Copies the material only once; later calls keep the existing copy.
        if (runtimeMaterial != null) return;

        // UI 우선
        Image img = GetComponent<Image>();
        if (img != null && img.material != null)
        {
            // Working on a clone keeps the fade from changing the shared material asset and every
            // other object that uses it.
            runtimeMaterial = Instantiate(img.material);
            img.material = runtimeMaterial;
            return;
        }

        // 그 외(Renderer)
        Renderer r = GetComponent<Renderer>();
        if (r != null && r.sharedMaterial != null)
        {
            runtimeMaterial = Instantiate(r.sharedMaterial);
            r.material = runtimeMaterial;
        }
    }

    private void ApplyFade()
    {
        // When neither an Image nor a Renderer material was found, fading does nothing.
        if (runtimeMaterial != null)
        {
            runtimeMaterial.SetFloat(FadeAmountID, fadeAmount);
        }
    }
}
