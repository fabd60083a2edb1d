/*
 * Throws a sprite fragment away from the player, lets it fall and spin, then fades and destroys
 * it. Start picks a random launch velocity, detaches the object, plays a hit-blend tween on its
 * material, and starts two independent coroutines. One coroutine applies gravity and moves the
 * object each frame; the other waits, then fades the sprite's color to transparent.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CuttedImage : MonoBehaviour
{
    public float VelocityXRange;
    public float VelocityYRange;
    public Vector2 Velocity;
    public float RoatationSpeed;
    public float FadeTime;
    public float FadeWaitTime;
    public float FadeSpeed;
    public float gravity = -9.81f;
    private float velocityY;
    private float velocityX;
    SpriteRenderer render;
    [Header("체력바 점멸 이펙트 시간")]
    public float blinkTimer = 1.0f;
    Vector2 currentVelocity;
    private Vector2 position;

    Transform playerTransform;
    // Start is called before the first frame update
    void Start()
    {
        playerTransform = Singleton<GameManager>.Instance.PlayerStateMachine.transform;
        var dir = transform.position - playerTransform.position;
        var weight = Mathf.Abs(dir.normalized.x);
        render = GetComponent<SpriteRenderer>();
        // Detaching makes the fragment move in world space and survive if its former parent is
        // destroyed.
        transform.parent = null;

        // Weight is the absolute x of the unit direction from the player. A fragment straight
        // above the player (weight 0) gets no horizontal speed, and one level with the player can
        // reach the full VelocityXRange.
        velocityX = Random.Range(VelocityXRange * weight, 0.0f);
        velocityY = Random.Range(0.0f, VelocityYRange);
        currentVelocity = new Vector2(velocityX * Velocity.x, velocityY * Velocity.y);

        HitEffect();
        StartCoroutine(PositionUpdate());
        StartCoroutine(FadeOut());
    }
    
    IEnumerator PositionUpdate()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        position = transform.position;
        while (enabled)
        {
            currentVelocity.y += gravity * Time.deltaTime; // 시간에 따른 중력 적용

            position += currentVelocity * Time.deltaTime;

            transform.position = position;

            // A random spin step of up to RoatationSpeed either way.
            transform.eulerAngles += new Vector3(0, 0, RoatationSpeed * Random.Range(-1f, 1f));

            yield return null;
        }
    }

    IEnumerator FadeOut()
    {
        float runTime = 0;

        yield return new WaitForSecondsRealtime(FadeWaitTime);
        
        while (runTime < FadeTime)
        {
            render.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), runTime / FadeTime);

            runTime += Time.deltaTime * FadeSpeed;
            yield return new WaitForFixedUpdate();
        }

        render.color = new Color(1, 1, 1, 0);

        Destroy(gameObject);
    }
    
    private void HitEffect()
    {
        DOVirtual.Float(1f, 0f, blinkTimer, (value) =>
        {
            render.material.SetFloat("_HitEffectBlend",value);
        });
    }
}
