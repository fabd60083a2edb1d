/*
 * Gives each sprite its own shader seed so objects sharing a material can vary. Awake prepares the
 * renderer and a property block, and Start writes a random value into that block.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BambooMaterialController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    MaterialPropertyBlock mpb;
    static readonly int SeedID = Shader.PropertyToID("_RandomSeed");
    
    void Awake()
    { 
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }
        mpb = new MaterialPropertyBlock();
    }
    void Start()
    {
        // 오브젝트마다 0 ~ 360 사이 시드 생성 및 적용
        float seed = Random.value * 1000f % 360f;
        // Reading the existing block first keeps other per-renderer properties already set, so
        // only the seed is overwritten.
        spriteRenderer.GetPropertyBlock(mpb);
        mpb.SetFloat(SeedID, seed);
        spriteRenderer.SetPropertyBlock(mpb);
    }
}
