/*
 * Stops an arrow on any collision and damages the hit object only when it is on the player layer.
 * It then places a pooled destroy effect at the arrow's bounds centre and deactivates the arrow.
 */
using UnityEngine;

public class Arrow : Projectile
{
    private float randomDelay;
    private bool onDelay;
    private bool isHit;

    private void OnCollisionEnter2D(Collision2D other)
    {
        // isHit is set on every collision, whatever was hit.
        isHit = true;

        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            ApplyDamage(other.gameObject);
        }

        rigid.velocity = Vector2.zero;
        Destroy();
    }

    private void Destroy()
    {
        var effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop(destroyEffectKey);
        // Pop can return null. No effect is placed then, but the arrow is still deactivated.
        if (effect != null)
        {
            effect.transform.position = collider2D.bounds.center;
            effect.transform.rotation = Quaternion.identity;
        }
        gameObject.SetActive(false);
    }
}
