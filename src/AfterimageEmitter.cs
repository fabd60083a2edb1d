/*
 * Spawns fading copies of a target sprite while this object moves. Update adds frame time and
 * spawns a ghost only once spawnInterval has passed, and optionally only once the object has moved
 * far enough and the target is on screen. SpawnGhost builds a root GameObject that copies the
 * target's sprite, world transform, flips, sorting and tint, and adds an AfterimageGhost that
 * fades it out and destroys it. Each ghost is kept in a list and removes itself through a callback
 * when destroyed; ClearAllGhosts, run on disable and on destroy, kills whatever is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class AfterimageEmitter : MonoBehaviour
{
    [Header("Target")]
    public SpriteRenderer Target;
    public bool useUnscaledTime;

    [Header("Spawn")]
    public float spawnInterval = 0.035f; // 몇 초마다 생성할지(2D면 거리 기반도 추천)
    public bool useDistanceGate = true;  // 일정 거리 이동해야만 생성
    public float minDistance = 0.02f;    // 거리 게이트 임계값

    [Header("Fade (Ghost)")]
    public float life = 0.2f;              // 고스트 지속 시간
    [Range(0f, 1f)] public float startAlpha = 0.7f;
    public AnimationCurve alphaOverLife = AnimationCurve.EaseInOut(0, 1, 1, 0);

    [Header("Rendering")]
    public Material overrideMaterial;            // 잔상 전용(예: Additive Unlit)
    public int sortingOrderOffset = -1;    // 원본보다 뒤로(SRP/HDRP에서 체감 큼)

    [Header("Visibility (선택)")]
    public bool stopWhenTargetInvisible;         // 타겟이 화면 밖이면 생성 중단
    public Camera cullCamera;              // null이면 Camera.main
    [Range(-0.2f, 0.2f)] public float visibilityPadding = 0.02f; // 컬 여유치

    /// <summary>
    /// Live ghosts from this emitter; HandleGhostDestroyed removes an entry when that ghost's
    /// OnDestroy fires.
    /// </summary>
    private readonly List<AfterimageGhost> _ghosts = new List<AfterimageGhost>();

    float _timer;
    /// <summary>
    /// Starts at the world origin, so the first distance check measures from (0,0,0).
    /// </summary>
    Vector3 _lastSpawnPos;
    
    void Reset()
    {
        Target = GetComponentInChildren<SpriteRenderer>();
    }

    void OnDisable()
    {
        ClearAllGhosts();
    }

    void OnDestroy()
    {
        ClearAllGhosts();
    }

    void Update()
    {
        if (Target == null || Target.sprite == null) return;

        // This returns before time is added, so the timer does not advance while the target is off
        // screen.
        if (stopWhenTargetInvisible && !IsTargetVisible())
            return;

        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        _timer += dt;
        // The timer is not reset while the distance gate fails, so it keeps growing and a ghost
        // spawns on the first frame the object has moved far enough.
        if (_timer < spawnInterval) return;

        // The squares are compared, so minDistance 0.02 becomes a threshold of 0.0004; the gate
        // measures this object's position, while the ghost is placed at the Target's position.
        if (useDistanceGate && (transform.position - _lastSpawnPos).sqrMagnitude < minDistance * minDistance)
            return;

        _timer = 0f;
        _lastSpawnPos = transform.position;
        SpawnGhost();
    }

    void SpawnGhost()
    {
        var go = new GameObject("AfterimageGhost");
        go.transform.position = Target.transform.position;
        go.transform.rotation = Target.transform.rotation;
        // The ghost has no parent, so the target's lossyScale used as localScale reproduces its
        // world size.
        go.transform.localScale = Target.transform.lossyScale;
        
        var sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Target.sprite;
        sr.flipX = Target.flipX;
        sr.flipY = Target.flipY;
       
        sr.sortingLayerID = Target.sortingLayerID;
        sr.sortingOrder = Target.sortingOrder + sortingOrderOffset;

        // 머티리얼 쉐어링 주의: 블록 재질로 복제 대상이면 강제 복제 필요
        sr.material = overrideMaterial != null ? overrideMaterial : Target.sharedMaterial;

        var c = Target.color;
        // The target's own alpha is replaced, and only its RGB tint carries over.
        c.a = startAlpha;
        sr.color = c;
        
        // AddComponent on an active object enables the ghost at once, so its fade starts and runs
        // its first step with the component's defaults; the fields assigned below take effect from
        // the next frame on.
        var ghost = go.AddComponent<AfterimageGhost>();
        ghost.sr = sr;
        ghost.life = life;
        ghost.startAlpha = startAlpha;
        ghost.alphaOverLife = alphaOverLife;
        ghost.useUnscaledTime = useUnscaledTime;
        
        ghost.OnGhostDestroyed = HandleGhostDestroyed;
        _ghosts.Add(ghost);
    }
    
    void HandleGhostDestroyed(AfterimageGhost g)
    {
        _ghosts.Remove(g);
    }
    
    bool IsTargetVisible()
    {
        var cam = cullCamera != null ? cullCamera : Camera.main;
        // Without a camera, this falls back to the renderer's own flag, which is true when any
        // camera draws it.
        if (cam == null) return Target.isVisible;

        Vector3 vp = cam.WorldToViewportPoint(Target.bounds.center);
        float p = visibilityPadding;

        bool inFront = vp.z > 0f;
        // The padding widens the viewport on every side, so 0.02 accepts x from -0.02 to 1.02; a
        // negative value shrinks it.
        bool inView  = vp.x > -p && vp.x < 1f + p && vp.y > -p && vp.y < 1f + p;
        return inFront && inView;
    }

    public void ClearAllGhosts()
    {
        // Destroy is deferred, so the ghosts' removal callbacks arrive after the list is cleared
        // and find nothing to remove.
        for (int i = _ghosts.Count - 1; i >= 0; i--)
        {
            var g = _ghosts[i];
            if (g != null) g.ForceKill();
        }
        _ghosts.Clear();

        StopAllCoroutines();
    }
}
