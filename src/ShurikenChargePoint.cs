/*
 * A pooled pickup that flies out and then homes in on the player's collider centre. OnEnable
 * registers with the time manager so that OnTimeScaleChanged scales its motion. It also restarts
 * Move, resets the speed, plays a sound and subscribes to player death, which deactivates it. Move
 * blends a random start direction into the direction of the player as homingProgress grows, and
 * speeds up until maxSpeed. Once the point overlaps a Player-layer collider after homingProgress
 * passes 0.3, it grants one charged money point and then turns off its renderer or deactivates.
 */
using System.Collections;
using UnityEngine;

public class ShurikenChargePoint : MonoBehaviour, ITimeObject
{
    [field: SerializeField] public Vector3 startVelocity { get; set; } = Vector3.up;
    [SerializeField] private float MoveSpeed;
    [SerializeField] private float collisionRadius = 0.5f;
    private readonly float maxSpeed = 70f;
    private Collider2D[] overlapResults = new Collider2D[1];
    private float timeScale = 1f;
    private float initMoveSpeed;

    void Awake()
    {
        // The inspector speed is stored once, so every re-enable starts from it and not from the
        // speed reached last time.
        initMoveSpeed = MoveSpeed;
    }

    void OnEnable()
    {
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
        // Only one Move runs at a time after the object is enabled again.
        StopAllCoroutines();
        StartCoroutine(Move());
        // Move waits one frame before reading anything, so this reset and any startVelocity set
        // right after enabling are in place in time.
        MoveSpeed = initMoveSpeed;
        Singleton<FmodSfxPool>.Instance.PlaySound("SoulParticle", transform,
            Singleton<FmodSfxPool>.Instance.SoundProfile.Object);
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(PlayerOnDead);
    }

    public void OnDisable()
    {
        Singleton<GameManager>.Instance.TimeManager.DescribeTimeObject(transform);
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(PlayerOnDead);
    }

    [SerializeField]
    private float TurnAwayTiming;

    [SerializeField]
    private float StartVelocity;
    [SerializeField]
    private bool isHidden;
    
    IEnumerator Move()
    {
        yield return null;

        // This keeps the division below from dividing by zero.
        if (StartVelocity == 0) StartVelocity = 1f;

        // Each axis gets its own factor from 0.2 to 1, so startVelocity (2,2) could become
        // (0.4,1.8).
        Vector3 randStartVelocity =
            new Vector3(
                startVelocity.x * Random.Range(0.2f, 1f), 
                startVelocity.y * Random.Range(0.2f, 1f), 
                0f);
          
        if (isHidden)
        {
            // Hidden points ignore startVelocity; they get a random direction inside a square,
            // scaled by StartVelocity, and the division below cancels that scale again.
            randStartVelocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
            randStartVelocity *= StartVelocity;
        }
        

        float homingProgress = 0f;
        while (enabled)
        {
            // 1. 타겟 방향 계산 (플레이어 콜라이더 중심)
            Vector3 targetPos = Singleton<GameManager>.Instance.PlayerStateMachine.GetColliderCenter();
            Vector3 myPos = transform.position;
            Vector3 directionToTarget = (targetPos - myPos).normalized;
        
            // 2. 초기 확산 방향 계산
            // 초반에는 startVelocity(튀어나가는 방향)를 유지하다가 점점 타겟 방향으로 섞입니다.
            Vector3 currentMoveDir = Vector3.Lerp(randStartVelocity / StartVelocity, directionToTarget, homingProgress);
            homingProgress += Time.deltaTime * timeScale;

            // 3. 이동 (항상 걸리는 거리 = MoveSpeed)
            MoveSpeed = Mathf.Min(MoveSpeed + Time.deltaTime * timeScale, maxSpeed);
            // After the first pass the loop resumes on WaitForFixedUpdate, where Time.deltaTime
            // reports the fixed step; a time scale of 0 freezes motion, acceleration and homing.
            transform.Translate(currentMoveDir * (MoveSpeed * Time.deltaTime * timeScale), Space.World);
        
             // One result slot is enough because only the count is checked; the 0.3 progress
             // threshold keeps a point that spawns on the player from being collected at once.
             if (Physics2D.OverlapCircleNonAlloc(this.transform.position, 
                    collisionRadius, overlapResults, VelvaBex.LayerMask.GetLayerMasks.Player) > 0
                 && homingProgress > 0.3f)
             {
                 Singleton<GameManager>.Instance.PlayerStateMachine.ChargedMoneyPoint(1);
                 Singleton<FmodSfxPool>.Instance.PlaySound(isHidden?"PrismParticleGet":"SoulParticleGet", transform, 
                     Singleton<FmodSfxPool>.Instance.SoundProfile.Object);
                 
                 if (isHidden == true)
                 {
                     // A hidden point stays active with its renderer off; the coroutine ends, so
                     // it stops moving.
                     transform.TryGetComponent(out SpriteRenderer sr);
                     sr.enabled = false;
                 }
                 else
                 {
                     gameObject.SetActive(false);
                 }
                 yield break;
             }

            yield return new WaitForFixedUpdate();
        }
    }

    private void PlayerOnDead(DamageInfo info)
    {
        // Deactivating runs OnDisable, which unsubscribes this handler and the time registration.
        gameObject.SetActive(false);
    }

    public void OnTimeScaleChanged(float timeScale)
    {
        this.timeScale = timeScale;
    }
}
