/*
 * Debris sprite that, once StartRoutine is called, launches upward at random, falls under gravity
 * while spinning randomly, and fades to transparent before destroying itself. The launch velocity
 * is chosen in Start. The two coroutines run independently and share only the object they move and
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHpCore : MonoBehaviour
{
    public float VelocityXRange;
    public float VelocityYRange;
    public Vector2 Velocity;
    public float RoatationSpeed;
    public float FadeTime;
    public float FadeSpeed;
    public float gravity = -9.81f;
    float velocityY;
    float velocityX;
    SpriteRenderer render;

    Vector2 currentVelocity;
    private Vector2 position;
    
    private void Awake()
    {
        render = GetComponent<SpriteRenderer>();
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // Horizontal speed is symmetric around zero, so debris can fly either way; vertical speed
        // runs from 0 to VelocityYRange, and both are scaled by Velocity.
        velocityX = Random.Range(-VelocityXRange, VelocityXRange);
        velocityY = Random.Range(0.0f, VelocityYRange);
        currentVelocity = new Vector2(velocityX * Velocity.x, velocityY * Velocity.y);
    }
    
    public void StartRoutine()
    {
        StartCoroutine(PositionUpdate());
        StartCoroutine(FadeOut());
    }


    IEnumerator PositionUpdate()
    {
        // The transform position is read only after this delay, so any placement done right after
        // StartRoutine becomes the starting point.
        yield return new WaitForSecondsRealtime(0.1f);
        position = transform.position;
        while (enabled)
        {
            currentVelocity.y += gravity * Time.deltaTime; // 시간에 따른 중력 적용

            position += currentVelocity * Time.deltaTime;

            transform.position = position;

            // A random rotation step of up to RoatationSpeed either way.
            transform.eulerAngles += new Vector3(0, 0, RoatationSpeed * Random.Range(-1f, 1f));

            yield return null;
        }
    }

    IEnumerator FadeOut()
    {
        float runTime = 0;

        while (runTime < FadeTime)
        {
            render.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), runTime / FadeTime);

            runTime += Time.deltaTime * FadeSpeed;
            yield return new WaitForFixedUpdate();
        }

        render.color = new Color(1, 1, 1, 0);

        Destroy(gameObject);
    }
}
