/*
 * Runtime counterpart of the parallax baker: Awake captures sprite size, start position with
 * optional fake z, and x and y scale, then the object is added to ParallaxSystemMono while enabled
 * and removed when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ParallaxObjectMono : MonoBehaviour
{
    [Tooltip("체크하면 아래의 Fake Z 값을 사용합니다.")]
    public bool overrideZPosition = false;

    [Tooltip("가짜 Z 값을 직접 지정합니다. 카메라로부터의 거리를 나타냅니다.")]
    public float fakeZValue = 0f;

    internal Vector3 initialPosition;
    internal Vector2 initialScale;
    internal Vector2 spriteSize;
    internal SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer.sprite != null)
            spriteSize = spriteRenderer.sprite.bounds.size;
        else
        {
            // Unlike the baker's zero, a missing sprite falls back to a 1 by 1 size with a
            // warning.
            spriteSize = Vector2.one;
            Debug.LogWarning($"{gameObject.name}에 Sprite가 없어 기본 크기를 사용합니다.", this);
        }

        initialPosition = transform.position;
        initialScale = new Vector2(transform.localScale.x, transform.localScale.y);
        if (overrideZPosition)
            initialPosition.z = fakeZValue;
    }

    void OnEnable() => ParallaxSystemMono.Register(this);
    void OnDisable() => ParallaxSystemMono.Unregister(this);
}
