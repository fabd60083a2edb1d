/*
 * Each physics step, fades the weak-point range sprites by the player's horizontal distance:
 * opaque within the collider's half width, 0.2 alpha at or beyond RangeRatio times it.
 */
using UnityEngine;


public class EnemyWeakPointRange : MonoBehaviour
{
    public Collider2D Collider;

    [SerializeField]
    private float RangeRatio = 1.5f;
    
    public float Radius { get; private set; }
    public SpriteRenderer[] SpriteRenderers;

    private void FixedUpdate()
    {
        if (gameObject.activeSelf)
        {
            Radius = Collider.bounds.extents.x;
            // 플레이어와의 거리 계산
            float distanceToPlayer = Mathf.Abs(Singleton<GameManager>.Instance.PlayerStateMachine.transform.position.x - transform.position.x);
            

            float inner = Radius; // 내부 반지름
            float outer = Radius * RangeRatio; // 외부 반지름
            // Mathf.Lerp clamps its factor, so with Radius 2 and ratio 1.5 the outer edge is 3;
            // distance 2.5 gives alpha 0.6, and distance 1 still gives 1.
            float targetAlpha = Mathf.Lerp(1f, 0.2f, (distanceToPlayer - inner) / (outer - inner));

            foreach (var sprite in SpriteRenderers) {
                if (sprite.gameObject.activeSelf) { 
                    if (distanceToPlayer < outer) {
                        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, targetAlpha);
                    } else {
                        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.2f);
                    }
                }
            }
        }
    }
}
