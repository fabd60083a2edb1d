/*
 * Plays a short burst of child bodies from stored starting states: Awake records each listed
 * body's local position and velocity, and every enable resets them, scales their velocities by
 * InitAmount, waits ActivateTime seconds, fades their sprites out over FadeTime and then
 * deactivates the spawner. SetAngle rotates the current velocities, so it only takes effect when
 * called after the reset that runs inside OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleRigidbody2DSpawner : MonoBehaviour
{
    [FoldoutGroup("[래퍼런스]")]
    public List<SimpleRigidbody2D> SpawnObjects = new List<SimpleRigidbody2D>();

    [FoldoutGroup("[빌트인 정보]")]
    public float FadeTime = 1.5f;

    [FoldoutGroup("[빌트인 정보]")]
    public float ActivateTime = 2f;

    [FoldoutGroup("[빌트인 정보]")]
    public float InitAmount = 1.5f;
    
    private List<float> _startAlphas = new List<float>();
    private List<Vector3> _startLocalPositions = new List<Vector3>();
    private List<Vector2> _startVelocities = new List<Vector2>();

    /// <summary>
    /// The saved lists are indexed in step with SpawnObjects, so that list must not be reordered or
    /// resized after Awake, or the reset reads the wrong entries or goes out of range.
    /// </summary>
    void Awake()
    {
        foreach (var obj in SpawnObjects)
        {
            // Store local position relative to spawner
            _startLocalPositions.Add(obj.transform.localPosition);
            _startVelocities.Add(obj.Velocity);
        }
    }

    void OnEnable()
    {
        // StartCoroutine runs the routine up to its first yield at once, so the reset and the
        // InitAmount scaling are done before OnEnable returns.
        StartCoroutine(SpawnRoutine());
    }

    IEnumerator SpawnRoutine()
    {
        // 초기 상태 설정 및 리셋
        for (int i = 0; i < SpawnObjects.Count; i++)
        {
            SpawnObjects[i].ResetPhysicsState();
            SpawnObjects[i].transform.localPosition = _startLocalPositions[i];
            SpawnObjects[i].Velocity = _startVelocities[i];
            if (SpawnObjects[i].SpriteRenderer != null)
            {
                Color c = SpawnObjects[i].SpriteRenderer.color;
                c.a = 1f;
                SpawnObjects[i].SpriteRenderer.color = c;
            }
        }

        // 속도 초기 배율 적용
        foreach (var obj in SpawnObjects)
        {
            obj.Velocity *= InitAmount;
        }

        yield return new WaitForSeconds(ActivateTime);

        float timer = 0f;
        _startAlphas.Clear();
        foreach (var obj in SpawnObjects)
        {
            if (obj.SpriteRenderer != null)
                _startAlphas.Add(obj.SpriteRenderer.color.a);
            else
                _startAlphas.Add(1f);
        }

        // Mathf.Lerp clamps progress, so a last frame that overshoots FadeTime still ends at alpha
        // 0; a FadeTime of zero or less skips the loop and the objects vanish with the spawner.
        while (timer < FadeTime)
        {
            timer += Time.deltaTime;
            float progress = timer / FadeTime;

            for (int i = 0; i < SpawnObjects.Count; i++)
            {
                if (SpawnObjects[i].SpriteRenderer != null)
                {
                    Color c = SpawnObjects[i].SpriteRenderer.color;
                    c.a = Mathf.Lerp(_startAlphas[i], 0f, progress);
                    SpawnObjects[i].SpriteRenderer.color = c;
                }
            }
            yield return null;
        }

        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Angles beyond ±90 degrees are folded back into the right half and x is mirrored first; e.g.
    /// 135 becomes -45, a velocity of (1, 0) becomes (-1, 0), and rotating that by -45 degrees
    /// gives about (-0.71, 0.71), which points at 135 degrees.
    /// </summary>
    public void SetAngle(float angle)
    {
        float adjustedAngle = angle;
        float mirrorVelocity = 1f;
        
        if (angle > 90f) 
        {
            adjustedAngle = angle - 180f;
            mirrorVelocity = -1f;
        } 
        else if (angle < -90f) 
        {
            adjustedAngle = angle + 180f;
            mirrorVelocity = -1f;
        }
        
        Quaternion rot = Quaternion.Euler(0f, 0f, adjustedAngle);
        
        foreach (var obj in SpawnObjects)
        {
            Vector3 originalVel = new Vector3(obj.Velocity.x * mirrorVelocity, obj.Velocity.y, 0f);
            obj.Velocity = rot * originalVel;
        }
    }
}
