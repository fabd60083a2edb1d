/*
 * A destructible box that outlines itself while the player is near and unobstructed, and starts a
 * looping sound once the player comes within 60 units. The first damage it accepts stops that loop
 * and plays a start sound with a blink on its material. When the blink ends, it flood-fills
 * tilemap cells outward from its own cell, bounded by range and by blocking colliders. It then
 * stuns every enemy standing in a reached cell whose buff info allows a shuriken hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using VelvaBex.LayerMask;
using VelvaBex.RunTime;
using Enemy.StateMachine;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Tilemaps;

public class ElectroBox : InteractiveObjectInGame
{
    [SerializeField] private float range;
    [SerializeField] private float waitingTime;
    [SerializeField] private float stunTime;
    [SerializeField] private bool canHitPlayer;

    [FoldoutGroup("아트")] [SerializeField] 
    private float alphaTime = 0.05f;
    [FoldoutGroup("아트")] [SerializeField] [Range(0f, 0.2f)] 
    private float blinkIntervalMax;
    [FoldoutGroup("아트")] [SerializeField] [Range(0f, 0.2f)] 
    private float blinkIntervalMin;

    [FoldoutGroup("레퍼런스")] [SerializeField] 
    private SpriteRenderer spriteRenderer;
    [FoldoutGroup("레퍼런스")] [SerializeField] 
    private Animator ani;
    
    private Material material;
    private bool isOnce;
    private bool isStart;
    private bool isWall;
    private BoxCollider2D myCollider;
    /// <summary>
    /// Breadth-first frontier and visited set for CheckRoom, keyed by world-space cell centres;
    /// matching relies on exact Vector3 equality.
    /// </summary>
    private Queue<Vector3> cellPositions = new Queue<Vector3>();
    private HashSet<Vector3> visitedCellPos = new HashSet<Vector3>();
    private Tilemap tilemap = new Tilemap();
    private readonly List<EnemyStateMachine> enemies = new List<EnemyStateMachine>();
    
    /// <summary>
    /// Length one, so the raycast count in Update is only ever 0 or 1.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[1];
    private Coroutine loopSoundRoutine;

    protected override void OnEnable()
    {
        base.OnEnable();
        myCollider = GetComponent<BoxCollider2D>();
        loopSoundRoutine = StartCoroutine(PlayLoopSound());
    }

    /// <summary>
    /// Waits a physics step and until the player exists, then polls every frame until the player is
    /// within 60 units before borrowing and starting the loop sound.
    /// </summary>
    private IEnumerator PlayLoopSound()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(() => Singleton<GameManager>.Instance.PlayerStateMachine != null);

        while (true)
        {
            if (Vector3.Distance(Singleton<GameManager>.Instance.PlayerStateMachine.transform.position, transform.position) < 60f)
            {
                break;
            }
            
            yield return null;
        }
        
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("IceMachineLoop", out EventReference loopSound);
        Singleton<FmodSfxPool>.Instance.Borrow(loopSound, transform, true).start();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
        // The routine may already have finished; the loop sound itself is released by the line
        // above.
        StopCoroutine(loopSoundRoutine);
    }

    private void Start()
    {
        // Each box gets its own material copy so its outline and hit-blend tweens do not change
        // other renderers sharing the asset.
        spriteRenderer.material = Instantiate(spriteRenderer.material);
        material = spriteRenderer.material;
    }

    private void Update()
    {
        Vector3 playerPos = Singleton<GameManager>.Instance.PlayerStateMachine.transform.position;
        Vector3 direction = playerPos - transform.position;
        // Squared length, compared to range squared to skip a square root; e.g. range 5 and offset
        // (3,4) gives 25 <= 25, in range, ray length 5.
        float distance = direction.sqrMagnitude;
        bool isInRange = distance <= range * range;
        // Out of range the ray has zero length, so isWall stays false and the alpha target is 0
        // anyway.
        float distanceRoot = isInRange ? Mathf.Sqrt(distance) : 0f;
        Vector3 dir = direction.normalized;
        int count = Physics2D.RaycastNonAlloc(transform.position, dir, hits, distanceRoot, GetLayerMasks.Ground);
        isWall = count == 1;
        float alphaValue = isInRange ? 1 : 0;
        // Outline shows only when idle, in range and with no Ground between box and player; the
        // tween is killed and restarted every frame.
        if (!isStart && !isWall)
        {
            material.DOKill();
            material.DOFloat(alphaValue, "_OutlineAlpha", alphaTime).SetEase(Ease.InOutSine);
        }
        else
        {
            material.DOKill();
            material.DOFloat(0, "_OutlineAlpha", alphaTime).SetEase(Ease.InOutSine);
        }
    }
    
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Later hits are accepted but trigger nothing, so the sequence runs once per enable.
        if (isOnce)
        {
            return true;
        }

        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
        isOnce = true;
        isStart = true;
        
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("IceMachineStart", out EventReference startSound);
        Singleton<FmodSfxPool>.Instance.Borrow(startSound, transform, true).start();
        this.FasterBlit(waitingTime, blinkIntervalMax, blinkIntervalMin, t =>
        {
            material.SetFloat("_HitEffectBlend", t);
        }, () =>
        {
            material.SetFloat("_HitEffectBlend", 0f);
            // Runs only after the blink completes, so the stun lands with the explosion effect and
            // animation.
            ElectroRoutine();
            Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.Pop("Eff_Freezing").gameObject.transform.position
                = transform.position;
            ani.Play("aircon_boom");
        });
        return true;
    }

    protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        base.OnWeakPointChanged(weakPointInfo);
        // Any weak-point change routes a fixed 10 damage through the normal damage path, reaching
        // AcceptHealthChange.
        RequestDamage(new DamageInfo { Amount = 10f, Source = weakPointInfo.Source });
    }

    private void ElectroRoutine()
    {
        GetClosestCell();

        foreach (EnemyStateMachine enemy in Singleton<GameManager>.Instance.GetEnemies())
        {
            Vector3Int curCellPos = tilemap.WorldToCell(enemy.transform.position);
            Vector3 curCellWorldPos = tilemap.GetCellCenterWorld(curCellPos);

            // An enemy counts when the centre of its cell is a cell recorded by the flood fill.
            if (visitedCellPos.Contains(curCellWorldPos))
            {
                enemies.Add(enemy);
            }
        }

        if (enemies.Count > 0)
        {
            foreach (EnemyStateMachine enemy in enemies)
            {
                if (enemy.Entity.BuffComponent.BuffInfo.CanShurikenHit)
                {
                    enemy.StunEnemy(0, stunTime);
                }
            }
        }
    }

    private void GetClosestCell()
    {
        // Uses the first tilemap of the path manager to convert between world positions and cells.
        tilemap = FindObjectOfType<TileMapPathManager>().tileMap[0];
        Vector3 origin = transform.position;
        Vector3Int cell = tilemap.WorldToCell(origin);
        Vector3 cellWorldPos = tilemap.GetCellCenterWorld(cell);

        cellPositions.Clear();
        visitedCellPos.Clear();
        cellPositions.Enqueue(cellWorldPos);
        visitedCellPos.Add(cellWorldPos);
        
        CheckRoom();
    }

    /// <summary>
    /// Breadth-first fill: a cell overlapping any listed-layer collider other than this box's own
    /// keeps its visited mark but is not expanded, so walls and closed doors bound the area.
    /// </summary>
    private void CheckRoom()
    {
        while (cellPositions.Count > 0)
        {
            Vector3 curCellWorldPos = cellPositions.Dequeue();
            RaycastHit2D[] hitLists = new RaycastHit2D[10];
            int layer = GetLayerMasks.Ground | GetLayerMasks.HardWall | GetLayerMasks.Door | GetLayerMasks.Wall | GetLayerMasks.InteractiveWall;
            // Zero cast distance makes this an overlap test of a box slightly smaller than one
            // unit, so touching neighbours are not caught.
            int boxcastCount = Physics2D.BoxCastNonAlloc(curCellWorldPos, Vector2.one * 0.9f, 0, Vector2.down, hitLists, 0, layer);

            bool isClosedDoor = false;
            for (int i = 0; i < boxcastCount; i++)
            {
                if (hitLists[i].collider != null && hitLists[i].collider != myCollider)
                {
                    isClosedDoor = true;
                    break;
                }
            }

            if (isClosedDoor) continue;

            Vector3[] closedCell = { Vector3.up, Vector3.right, Vector3.down, Vector3.left };
            
            foreach (Vector3 curCellPos in closedCell)
            {
                Vector3 nextCell = curCellWorldPos + curCellPos;

                // A neighbour is marked visited before the range check, so the first ring at or
                // beyond range is in the set ElectroRoutine matches against but never expands;
                // with range 3, cells at distance 1 and 2 are enqueued and 3 is not.
                if (!visitedCellPos.Add(nextCell)) continue;
                if (Vector3.Distance(transform.position, nextCell) >= range) continue;
                cellPositions.Enqueue(nextCell);
            }
        }
    }
}
