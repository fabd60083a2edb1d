/*
 * A barrel that, on its first accepted hit, blinks for waitingTime and then explodes. At Start,
 * CheckGround casts down onto a ground tilemap and collects free cells with a tile under them, up
 * to range cells to each side. It then fits damageArea to span those cells. The explosion enables
 * damageArea, spawns one effect per collected cell, and turns the area off again after fireTime.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Tilemaps;

public class ExplosiveBarrel : InteractiveObjectInGame
{
    [SerializeField] private int range;
    [SerializeField] private float waitingTime;
    [SerializeField] private float fireTime;
    [SerializeField, Range(0, 0.2f)] private float blinkIntervalMax;
    [SerializeField, Range(0, 0.2f)] private float blinkIntervalMin;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private BoxCollider2D damageArea;
    [SerializeField] private GameObject effect;
    
    Material material;
    /// <summary>
    /// Only the first hit starts the countdown; later hits return true without restarting it.
    /// </summary>
    bool isOnce = false;
    private Tilemap lastHitTilemap;
    private Vector3Int middleCell;
    
    
    private readonly List<Vector3Int> tilePositions = new List<Vector3Int>();

    void Start()
    {
        //renderer 개별화
        spriteRenderer.material = Instantiate(spriteRenderer.material);
        material = spriteRenderer.material;

        damageArea.enabled = false;

        CheckGround();
    }

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        if (isOnce)
        {
            return true;
        }

        isOnce = true;

        // The first callback writes the blink value into _HitEffectBlend; the second resets it and
        // triggers the explosion.
        VelvaBex.RunTime.CoroutinUtil.FasterBlit(this, waitingTime, blinkIntervalMax, blinkIntervalMin,
            (t) => { material.SetFloat("_HitEffectBlend", t); }
            , () =>
            {
                material.SetFloat("_HitEffectBlend", 0);
                ExplosionRoutine();
            });


        return true;
    }
    protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        base.OnWeakPointChanged(weakPointInfo);
        // A weak point change becomes a 10-damage hit from the same source, so it reaches
        // AcceptHealthChange like any other hit.
        RequestDamage(new DamageInfo
        {
            Amount = 10,
            Source = weakPointInfo.Source,
        });
    }
    
    private void ExplosionRoutine()
    {
        damageArea.enabled = true;

        foreach(var pos in tilePositions )
        {
            var centerWorld = lastHitTilemap.GetCellCenterWorld(pos);
            var effectPos = new Vector3(centerWorld.x,centerWorld.y - 0.5f, centerWorld.z);
            var fire = Instantiate(effect, effectPos, Quaternion.identity);
            Destroy(fire, fireTime);
        }
       

        StartCoroutine(DestroyFire(fireTime));
    }

    private IEnumerator DestroyFire(float _time)
    {
        // Real time, so the area lasts fireTime seconds even when Time.timeScale is changed.
        yield return new WaitForSecondsRealtime(_time);
        damageArea.enabled = false;
    }


    private void CheckGround()
    {
        tilePositions.Clear();
        // The ray starts half the object's Y scale below its position and reaches 1 unit down,
        // hitting only the ground mask.
        var hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y - transform.localScale.y / 2), Vector2.down, 1f, VelvaBex.LayerMask.GetLayerMasks.Ground);
        if (!hit)
        {
            return;
        }

        var tilemap = hit.collider.GetComponent<Tilemap>();
        if (!(bool)tilemap)
        {
            return;
        }

        Vector3Int middleCell = tilemap.WorldToCell(hit.point);
        lastHitTilemap = tilemap;
        
        int leftDistance = 0;
        int rightDistance = 0;
        
        // A cell counts when it is empty and has a tile under it. At i = 0 both checks test the
        // middle cell; it counts on both sides but is added once, so range 3 on flat floor gives 5
        // cells and a width of 5.
        for(int i = 0; i < range; i++)
        {
            // 좌측 검사
            Vector3Int leftCell = new Vector3Int(middleCell.x - i, middleCell.y, middleCell.z);
            if (!tilemap.GetTile(leftCell) && tilemap.GetTile(new Vector3Int(leftCell.x, leftCell.y - 1, leftCell.z)))
            {
                leftDistance ++;
                tilePositions.Add(leftCell);
            }

            // 우측 검사
            Vector3Int rightCell = new Vector3Int(middleCell.x + i, middleCell.y, middleCell.z);
            if (!tilemap.GetTile(rightCell) && tilemap.GetTile(new Vector3Int(rightCell.x, rightCell.y - 1, rightCell.z)))
            {
                rightDistance ++;
                if (i > 0) tilePositions.Add(rightCell);
            }
        }
        
        damageArea.transform.position = lastHitTilemap.GetCellCenterWorld(middleCell);

        // One cell wide per entry.
        damageArea.size = new Vector2(tilePositions.Count, damageArea.size.y);

        // Example with range 3 and a wall tile at middle+2: left counts 3 and right counts 2. The
        // cells run from middle−2 to middle+1, so the width is 4. The offset is (2−3)/2 = −0.5,
        // which centres the box half a cell left of the middle.
        float offsetY = (rightDistance - leftDistance);
        damageArea.offset = new Vector2(offsetY/ 2, damageArea.offset.y);
    }
}
