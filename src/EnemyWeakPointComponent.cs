using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A character's weak point with its range: the trigger on the WeakRange layer below the
/// character. WeakPointHit shows the range at a scale; Update reports through OnWeakPointRanged
/// when the player enters or leaves it.
/// </summary>
[Serializable]
public class EnemyWeakPointComponent : WeakPointComponent
{
    public UnityEvent<bool> OnWeakPointRanged = new UnityEvent<bool>();

    public bool PreviousContactInRangePlayer { get; private set; }

    private Collider2D rangeCollider;
    private bool isRangeSearched;

    /// <summary>
    /// Shows the range at the given scale.
    /// </summary>
    public void WeakPointHit(float scale)
    {
        if (rangeCollider == null)
        {
            return;
        }

        rangeCollider.gameObject.SetActive(true);
        rangeCollider.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public override void ResetWeakPoint()
    {
        base.ResetWeakPoint();
        if (rangeCollider != null)
        {
            rangeCollider.gameObject.SetActive(false);
        }

        SetContact(false);
    }

    /// <summary>
    /// Called every frame by the owner.
    /// </summary>
    public void Update(EnemyInGameEntity entity)
    {
        if (!isRangeSearched)
        {
            rangeCollider = FindRange(entity);
            isRangeSearched = true;
        }

        bool contact = WeakPoint > 0 && rangeCollider != null && rangeCollider.gameObject.activeInHierarchy
                       && rangeCollider.IsTouchingLayers(VelvaBex.LayerMask.GetLayerMasks.Player);
        SetContact(contact);
    }

    private void SetContact(bool contact)
    {
        if (contact == PreviousContactInRangePlayer)
        {
            return;
        }

        PreviousContactInRangePlayer = contact;
        OnWeakPointRanged.Invoke(contact);
    }

    private static Collider2D FindRange(EnemyInGameEntity entity)
    {
        foreach (var collider in entity.GetComponentsInChildren<Collider2D>(true))
        {
            if (collider.gameObject.layer == VelvaBex.LayerMask.GetLayer.WeakRange)
            {
                return collider;
            }
        }

        return null;
    }
}
