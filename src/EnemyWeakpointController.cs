/*
 * Tracks an enemy's weak point: turning a stack object on records a level one above its index,
 * shows the range object and tweens its scale, while a reset hides all stacks and the range and
 * clears the level.
 */
using System;
using DG.Tweening;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyWeakpointController : MonoBehaviour
{
    [SerializeField] private GameObject[] weakPointStackObjects;
    [SerializeField] private GameObject weakPointRange;
    
    [SerializeField] private Collider2D weakPointRangeCollider;
    /// <summary>
    /// True while the range collider touches any collider on the Player layer.
    /// </summary>
    public bool ContactInRangePlayer => weakPointRangeCollider.IsTouchingLayers(LayerMask.GetMask("Player"));
    
    private bool isActivate;
    private int previousIndex;
    private int weakPoint;

    public void SetWeakPointStackActive(int index,float scale, bool active)
    {
        // Index 0 yields level 1, leaving 0 to mean no active weak point, which DeActiveWeakPoint
        // restores.
        weakPoint = index + 1;
        weakPointStackObjects[index].SetActive(active);
        weakPointRange.SetActive(true);
        // DOTween animates to the new uniform scale over 0.1 seconds.
        weakPointRange.transform.DOScale(scale,0.1f);
        
    }
    public void ResetWeakPointStack()
    {
        foreach (var stack in weakPointStackObjects)
        {
            stack.SetActive(false);
        }

        weakPointRange.SetActive(false);
        DeActiveWeakPoint();
    }

    public void DeActiveWeakPoint()
    {
        weakPoint = 0;
        isActivate = false;
    }
}
