/*
 * Mirrors a parent SpriteRenderer onto this object's own renderer: SpriteChange copies the
 * parent's sprite and its material's main texture, and relies on Awake having cached the own
 * renderer first.
 */
using UnityEngine;

public class OutlineController : MonoBehaviour
{
    private SpriteRenderer mySpriteRenderer;
    [SerializeField] private SpriteRenderer parentSpriteRenderer;
    private static readonly int MainTex = Shader.PropertyToID("_MainTex");

    private void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SpriteChange()
    {
        mySpriteRenderer.sprite = parentSpriteRenderer.sprite;
        mySpriteRenderer.material.SetTexture(MainTex, parentSpriteRenderer.material.GetTexture(MainTex));
    }
}
