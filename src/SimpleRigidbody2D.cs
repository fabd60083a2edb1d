using System;
using UnityEngine;

/// <summary>
/// Lightweight mover: integrates velocity itself, casts one ray per step against the Default
/// collision mask and bounces, with no Rigidbody2D involved.
/// </summary>
public class SimpleRigidbody2D : MonoBehaviour
{
    /// <summary>
    /// Gap kept between the body and a surface it hits, so the next ray does not start inside the
    /// collider.
    /// </summary>
    const float SKIN_WIDTH = 0.015f;

    // 그 외에는 계속 움직입니다.
    const float SLEEP_SPEED_SQR = 0.0025f;      
    // 최대 프레임
    const int FRAMES_TO_SLEEP = 60;            

    [FoldoutGroup("[래퍼런스]")]
    [SerializeField] public SpriteRenderer SpriteRenderer;
    
    private int _updateCounter;
    
    /// <summary>
    /// Physics runs on every Nth call only, with the time step scaled by N, so the motion over time
    /// matches a per-call update.
    /// </summary>
    [Min(1)]
    public int UpdateInterval = 2;
    
    // It is different from Unity.Rigidbody2D.
    public Vector2 Velocity = Vector2.zero;
    
    public float GravityScale = 1f;
    public float Drag;

    public float DashImpulseAmount = 20f;
    public float CommonAttackImpulseAmount = 30f;
    public float StrongAttackImpulseAmount = 40f;
    
    public float LaunchAngleVarianceDeg = 45f;

    private Vector3 _position;
    private int _slowFrameCount;
    
    private bool _isInitialized = false;
    
    public bool ForceWake { get; set; }
    
    void OnEnable()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.SimpleRigidbodyManager.Register(this);
        }
        _isInitialized = false;
    }

    /// <summary>
    /// Makes the next update re-read the transform position, so a moved or pooled object does not
    /// jump back to its cached position.
    /// </summary>
    public void ResetPhysicsState()
    {
        _isInitialized = false;
        _updateCounter = 0;
        _slowFrameCount = 0;
    }

    void OnDisable()
    {
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.SimpleRigidbodyManager != null)
        {
            Singleton<GameManager>.Instance.SimpleRigidbodyManager.Unregister(this);
        }
    }

    public void OnDamaged(DamageInfo damageInfo)
    {
        // Attack types not listed give no impulse, but the object is still woken.
        var impulseAmount = damageInfo.AttackType switch
        {
            AttackType.CommonAttack => CommonAttackImpulseAmount,
            AttackType.Dash => DashImpulseAmount,
            AttackType.StrongAttack => StrongAttackImpulseAmount,
            _ => 0f
        };
        
        // Horizontal influence
        float angleOffset = damageInfo.KnockbackInfo.DirectionX > 0 ? 0f : 180f;
        // 분산 추가: 한쪽으로만 뛰어가지 않게
        float variance = UnityEngine.Random.Range(0f, LaunchAngleVarianceDeg);
        // Angle starts at 0 degrees (right) plus up to LaunchAngleVarianceDeg, or 180 (left) minus
        // up to LaunchAngleVarianceDeg, so the variance lifts the launch above horizontal both
        // ways.
        float angle = (angleOffset > 0f ? angleOffset - variance : angleOffset + variance) * Mathf.Deg2Rad;

        Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)); 
        Velocity += impulseAmount * direction;

        ForceWake = true;
        _slowFrameCount = 0;
    }

    public void PerformPhysicsUpdate(float dt, RaycastHit2D[] hitbuffer)
    {
        // With UpdateInterval 2, calls 1, 3, 5... return here and only every second call moves the
        // object.
        if (++_updateCounter < UpdateInterval)
            return;
        
        _updateCounter = 0;

        // The position is cached and written back, so edits to transform.position from outside are
        // ignored until ResetPhysicsState or OnEnable.
        if (!_isInitialized)
        {
            _position = transform.position;
            _isInitialized = true;
        }
        
        // Covers the skipped calls: with interval 2 and 1/60 s steps, one step moves 1/30 s.
        dt *= UpdateInterval;
        
        // Process Gravity
        // If Applied drag or adjust more gravity, can user curve movement
        Velocity.y += Physics2D.gravity.y * GravityScale * dt;

        // Process Drag
        if (Drag > 0f)
        {
            // Linear drag. If Drag * dt goes above 1 the factor is negative and velocity flips
            // sign.
            var dragMul = 1f - Drag * dt;
            Velocity.x *= dragMul;
            Velocity.y *= dragMul;
        }
        
        // Check How Far object would Move for next postion
        var distDelta = Velocity * dt;

        // If not Move, Just return for Performance
        float distSqr = distDelta.x * distDelta.x + distDelta.y * distDelta.y;
        // Steps under about 0.003 units are skipped, which also keeps the divide on the next lines
        // away from zero.
        if (distSqr < 0.00001f)
            return;

        float dist = Mathf.Sqrt(distSqr);
        Vector2 direction = distDelta / dist;

        // Start Collision Checkin
        int hitcount = Physics2D.RaycastNonAlloc(_position, direction, hitbuffer, dist + SKIN_WIDTH, VelvaBex.LayerMask.GetCollisionLayerMask.Default);

        if (hitcount <= 0)
        {
            _position += (Vector3)distDelta;
            transform.position = _position;
            return;
        }

        // Only the first hit in the buffer is used.
        var hit = hitbuffer[0];

        // The position it hits
        float traveled = hit.distance - SKIN_WIDTH;
        // Moves up to the surface less the skin. If the ray starts inside the skin, the object
        // stays where it is.
        if (traveled > 0f)
        {
            _position += (Vector3)(direction * traveled);
        }

        // Reflects only while moving into the surface. 1 + 0.8 keeps 80% of the normal speed on
        // the bounce, and tangential speed is unchanged.
        var dot = Velocity.x * hit.normal.x + Velocity.y * hit.normal.y;
        if (dot < 0f)
        {
            Velocity.x -= (1f + 0.8f) * dot * hit.normal.x;
            Velocity.y -= (1f + 0.8f) * dot * hit.normal.y;
        }
        
        // Finally Applied
        transform.position = _position;
    }

    // Check some object Can Sleep (doesn't move so long)
    public bool ShouldSleep()
    {
        // Only slow-frame checks count; 0.0025 is a speed of 0.05. Any faster check resets the
        // count, so 60 calls in a row must be slow.
        if (Velocity.x * Velocity.x + Velocity.y * Velocity.y < SLEEP_SPEED_SQR)
        {
            if (++_slowFrameCount >= FRAMES_TO_SLEEP)
            {
                _slowFrameCount = 0;
                return true;
            }
        }
        else
        {
            _slowFrameCount = 0;
        }

        return false;
    }
}
