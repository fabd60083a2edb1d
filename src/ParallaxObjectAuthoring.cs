/*
 * Bakes a sprite object into ParallaxData holding its world position, its x and y local scale and
 * its sprite bounds size, with the position's z optionally replaced by a hand-set fake depth.
 */
using Unity.Entities;
using UnityEngine;
using Unity.Transforms;
using Unity.Mathematics;

public class ParallaxObjectAuthoring : MonoBehaviour
{
    [Tooltip("체크하면 아래의 Fake Z 값을 사용합니다.")]
    public bool overrideZPosition = false;

    [Tooltip("가짜 Z 값을 직접 지정합니다. 카메라로부터의 거리를 나타냅니다.")]
    public float fakeZValue = 0f;

    class Baker : Baker<ParallaxObjectAuthoring>
    {
        public override void Bake(ParallaxObjectAuthoring authoring)
        {
            // Dynamic keeps transform components on the entity so its placement can change at
            // runtime.
            var entity = GetEntity(TransformUsageFlags.Dynamic);

            var spriteRenderer = authoring.GetComponent<SpriteRenderer>();
            // A missing renderer or sprite bakes a zero size instead of failing.
            float2 spriteSize = spriteRenderer != null && spriteRenderer.sprite != null
                ? (float2)(Vector2)spriteRenderer.sprite.bounds.size
                : float2.zero;

            float3 worldPosition = (float3)authoring.transform.position;
            if (authoring.overrideZPosition)
            {
                worldPosition.z = authoring.fakeZValue;
            }
            
            AddComponent(entity, new ParallaxData
            {
                OriginalPos = worldPosition,
                OriginalScale = new float2(authoring.transform.localScale.x, authoring.transform.localScale.y),
                Size = spriteSize
            });
        }
    }
}
