/*
 * An object that, on its first hit, blinks for waitingTime and then releases fog. In Awake it
 * precomputes spawn offsets with Poisson disk sampling: points inside a disc of radius around the
 * object, at least minDistance apart, avoiding the ground mask. Fog adds the current position to
 * each offset, spawns a fog effect there, and enables a circle trigger of the same radius for
 * fogTime. While that trigger is on and canHitPlayer is set, the player's isInFog flag follows the
 * player entering and leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using VelvaBex.RunTime;
using UnityEngine;


public class FireExtinguisher : InteractiveObjectInGame
{
    [Header("샘플링 반경")]
    public float radius = 5f;
    [Header("최소 거리")]
    public float minDistance = 1f;
    [Header("후보 시도 횟수")]
    public int rejectionSamples = 30;
    [Header("지터 세팅")]
    [Tooltip("점이 원래 위치에서 최대 어느 정도 이동할지")]
    public float jitterStrength = 0.2f;
    [Tooltip("지터 애니메이션 속도")]
    public float jitterSpeed = 1f;
    [Tooltip("노이즈 공간 스케일")]
    public float jitterScale = 0.5f;
    [Range(0,1)]
    public float decreaseSpeedAmount;
    [SerializeField] private float fogTime;
    [SerializeField] private float waitingTime;
    [SerializeField] private float blinkIntervalMax;
    [SerializeField] private float blinkIntervalMin;
    [SerializeField] private CircleCollider2D circleCollider;
    [SerializeField] private CapsuleCollider2D capsuleCollider;
    [SerializeField] private GameObject fog;
    [SerializeField] private SpriteRenderer spriteRenderer;

    [SerializeField] private bool canHitPlayer;
    private List<Vector2> points;
    
    private bool isAttacked;
    private Material material;
    
    void Awake()
    {
        // Offsets and their ground tests are computed once at the Awake position; the trigger
        // radius is matched to the sampling radius.
        GeneratePoints();
        circleCollider.radius = radius;
        circleCollider.enabled = false;
    }

    void Start()
    {
        //renderer 개별화
        spriteRenderer.material = Instantiate(spriteRenderer.material);
        material = spriteRenderer.material;
    }

    private void GeneratePoints()
    {
        points = PoissonDiskSampling(minDistance, radius, rejectionSamples);
    }
    
    List<Vector2> PoissonDiskSampling(float minDist, float R, int k)
    {
        // Cell size minDist/√2 makes a cell's diagonal equal minDist, so a cell holds at most one
        // point. With minDist 1 and R 5, cellSize ≈ 0.707 and gridSize = ceil(14.14) = 15, a
        // 225-cell grid.
        float cellSize = minDist / Mathf.Sqrt(2);
        int gridSize = Mathf.CeilToInt(2 * R / cellSize);
        Vector2?[] grid = new Vector2?[gridSize * gridSize];

        List<Vector2> activeList = new List<Vector2>();
        List<Vector2> resultList = new List<Vector2>();

        // 초기 포인트
        Vector2 first;
        do
        {
            // The first point is redrawn until it lands off ground.
            first = UnityEngine.Random.insideUnitCircle * R;
        } 
        while (Physics2D.OverlapPoint((Vector2)this.transform.position + first , VelvaBex.LayerMask.GetLayerMasks.Ground));
        
        activeList.Add(first);
        resultList.Add(first);

        // 격자에도 추가
        int firstGX = (int)((first.x + R) / cellSize);
        int firstGY = (int)((first.y + R) / cellSize);
        grid[firstGX + firstGY * gridSize] = first;

        // Each pass takes a random active point and tries k candidates around it. A point that
        // yields none is retired, and the loop ends when no active points remain.
        while (activeList.Count > 0)
        {
            int currentIndex = UnityEngine.Random.Range(0, activeList.Count);
            Vector2 currentPoint = activeList[currentIndex];
            bool found = false;

            // 후보 포인트 생성
            for (int i = 0; i < k; i++)
            {
                // 원 둘레 임의 각도
                float t = UnityEngine.Random.value * Mathf.PI * 2f;
                // [minDist, 2*minDist] 범위 반경
                float distance = UnityEngine.Random.Range(minDist, 2 * minDist);

                Vector2 candidate = currentPoint + new Vector2(Mathf.Cos(t), Mathf.Sin(t)) * distance;

                // 영역 밖이면 스킵
                if (candidate.sqrMagnitude > R * R || Physics2D.OverlapPoint((Vector2)this.transform.position + candidate , VelvaBex.LayerMask.GetLayerMasks.Ground))
                    continue;

                // 격자 인덱스
                int gx = (int)((candidate.x + R) / cellSize);
                int gy = (int)((candidate.y + R) / cellSize);

                // 주변 격자만 체크
                if (gx < 0 || gx >= gridSize || gy < 0 || gy >= gridSize)
                    continue;

                bool tooClose = false;
                // 주변 ±2칸 이웃Cell만 검사
                // (주변 2칸 정도만 보면 min 거리 보장 가능)
                for (int nx = Mathf.Max(0, gx - 2); nx <= Mathf.Min(gridSize - 1, gx + 2); nx++)
                {
                    for (int ny = Mathf.Max(0, gy - 2); ny <= Mathf.Min(gridSize - 1, gy + 2); ny++)
                    {
                        var neighbor = grid[nx + ny * gridSize];
                        if (neighbor.HasValue)
                        {
                            if ((neighbor.Value - candidate).sqrMagnitude < minDist * minDist)
                            {
                                tooClose = true;
                                break;
                            }
                        }
                    }
                    if (tooClose) break;
                }

                // Acceptance does not end the k loop, so one active point can add several new
                // points in a pass.
                if (!tooClose)
                {
                    activeList.Add(candidate);
                    resultList.Add(candidate);
                    grid[gx + gy * gridSize] = candidate;
                    found = true;
                }
            }

            if (!found)
            {
                // 더 이상 확장할 곳 없으면 제거
                activeList.RemoveAt(currentIndex);
            }
        }

        return resultList;
    }
    
    /// <summary>
    /// Only the first hit disables the capsule collider and starts the blink; later hits just
    /// return true.
    /// </summary>
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        
        if (!isAttacked)
        {
            isAttacked = true;
            capsuleCollider.enabled = false;
            CoroutinUtil.FasterBlit(this, waitingTime, blinkIntervalMax, blinkIntervalMin,
                (t) =>
                {
                    print(t);
                    material.SetFloat("_HitEffectBlend", t);
                }
                , () =>
                {
                    material.SetFloat("_HitEffectBlend", 0);
                    Fog();
                });
        
            
        }

        return true;
    }
    
    private void Fog()
    {
        // The trigger and every spawned effect last fogTime; TurnOffFog times the trigger in real
        // time.
        circleCollider.enabled = true;

        foreach (var p in points )
        {
            var pos = new Vector2( p.x + this.transform.position.x , p.y + this.transform.position.y);
            var fireEffect = Instantiate(fog, pos, Quaternion.identity);
            Destroy(fireEffect, fogTime);
        }

        StartCoroutine(TurnOffFog());
    }

    private IEnumerator TurnOffFog()
    {
        yield return new WaitForSecondsRealtime(fogTime);
        
        circleCollider.enabled = false;
    }
    
    protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        base.OnWeakPointChanged(weakPointInfo);
        RequestDamage(new DamageInfo
        {
            Amount = 10,
            Source = weakPointInfo.Source,
        });
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        // With canHitPlayer false the flag is never touched.
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player && canHitPlayer)
        {
            GameManager.Instance.PlayerStateMachine.isInFog = true;
        }
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player && canHitPlayer)
        {
            GameManager.Instance.PlayerStateMachine.isInFog = false;
        }
    }
}
