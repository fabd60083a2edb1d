/*
 * Drives a projectile that flies under physics until it passes or nears its target or lands,
 * sticks to the floor there, blinks faster and faster for explosionTime seconds of game time, then
 * damages a player inside radius, spawns an effect and deactivates. Shoot starts the one coroutine
 * that does all of this, and OnTimeScaleChanged freezes and restores the rigidbody while game time
 * is stopped.
 */
using System.Collections;
using UnityEngine;

public class StickyBomb : Projectile
{
    [SerializeField] private GameObject blitObject;
    public float radius;
    public float explosionTime;
    public Vector3 TargetPosition { get; set; }

    private const float skinWidth = 1.0f;

    private Vector2 originalVelocity;
    private float originalGravityScale;
    private bool isPaused = false;
    
    public override void Shoot(int damage, Vector2 velocity, float gravity, InGameEntity shooter)
    {
        // The rigidbody is made dynamic after the base setup so gravity and velocity act during
        // flight; the coroutine makes it kinematic again to hold it in place.
        base.Shoot(damage, velocity, gravity,shooter);
        rigid.isKinematic = false;
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        var offset = TargetPosition - transform.position;
        var startDistSqr = offset.sqrMagnitude;

        while (true)
        {
            if (Singleton<GameManager>.Instance.TimeManager.TimeScale <= 0.0f)
            {
                yield return MyWaitForUpdate.Get();
                continue;
            }

            var currentOffset = TargetPosition - transform.position;
            var isFalling = rigid.velocity.y < 0f;
            // A dot product of zero or less means the velocity has no component toward the target,
            // so the bomb has passed it or is moving away.
            var isMovingTowardTarget = Vector3.Dot(currentOffset, rigid.velocity) <= 0f;
            // The threshold is a squared distance, so near means within about 1.41 units.
            var isNearTarget = currentOffset.sqrMagnitude <= 2.0f;
            var isLanded = rigid.velocity.y <= 0f && rigid.IsTouchingLayers(VelvaBex.LayerMask.GetCollisionLayerMask.Floor);
            var shouldExplodeEarly = (isFalling && (isMovingTowardTarget || isNearTarget)) || isLanded;

            if (shouldExplodeEarly)
            {
                // Sticking needs floor within skinWidth (1 unit) along the motion, or straight
                // down once landed; with no hit the bomb keeps flying and the checks repeat next
                // frame.
                var hit = Physics2D.Raycast(rigid.position, isLanded ? Vector2.down : rigid.velocity.normalized, skinWidth, VelvaBex.LayerMask.GetCollisionLayerMask.Floor);
                if (hit)
                {
                    // Offset up
                    transform.position = hit.point + Vector2.up * 0.5f;
                    break;
                }
            }

            yield return MyWaitForUpdate.Get();
        }
        
        rigid.velocity = Vector3.zero;
        rigid.gravityScale = 0.0f;
        rigid.isKinematic = true;

        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("CannonBoomExplosion", out var closetSoundEvent);
        Singleton<FmodSfxPool>.Instance.Borrow(closetSoundEvent, transform).start();

        float timer = 0f;
        while (timer < explosionTime)
        {
            if (Singleton<GameManager>.Instance.TimeManager.TimeScale <= 0.0f)
            {
                yield return MyWaitForUpdate.Get();
                continue;
            }

            var ratio = timer / explosionTime;
            // The blink interval shrinks linearly from 0.25 to 0.05 seconds; with explosionTime 2,
            // the first toggle waits 0.25 and at timer 1 the wait is 0.15.
            var interval = Mathf.Lerp(0.25f, 0.05f, ratio);
            blitObject.SetActive(!blitObject.activeSelf);

            // Elapsed time is scaled by the game time scale, so a pause holds the current blink;
            // timer then advances by the nominal interval, not the measured time.
            for (float elapsed = 0f; elapsed < interval; elapsed += Time.deltaTime * Singleton<GameManager>.Instance.TimeManager.TimeScale)
            {
                yield return MyWaitForUpdate.Get();
            }

            timer += interval;
        }

        blitObject.SetActive(true);

        // OverlapCircle returns at most one collider, so at most one player object is damaged.
        var collider = Physics2D.OverlapCircle(transform.position, radius, VelvaBex.LayerMask.GetLayerMasks.Player);
        
        if (collider != null)
            ApplyDamage(collider.gameObject);
        var effect = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop(destroyEffectKey);

        if (effect != null)
        {
            effect.transform.position = transform.position;
            effect.transform.rotation = Quaternion.identity;
        }

        gameObject.SetActive(false);
    }

    public override void OnTimeScaleChanged(float timeScale)
    {
        base.OnTimeScaleChanged(timeScale);
        
        if(timeScale <= 0f)
        {
            // The isPaused guard keeps a second zero-scale call from overwriting the saved
            // velocity with the zero already applied.
            if (!isPaused)
            {
                originalVelocity = rigid.velocity;
                originalGravityScale = rigid.gravityScale;

                rigid.velocity = Vector2.zero;
                rigid.gravityScale = 0f;
                rigid.isKinematic = true;
                isPaused = true;
            }
        }
        else
        {
            if(isPaused)
            {
                rigid.isKinematic = false;
                rigid.velocity = originalVelocity;
                rigid.gravityScale = originalGravityScale;
                isPaused = false;
            }
        }
    }
}
