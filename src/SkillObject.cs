/*
 * Forwards Unity's 2D collision and trigger callbacks to lists of handlers that other code
 * appends, calling them in list order, and lets the object swap world positions with another
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SkillObject : MonoBehaviour
{
    public bool IsHit { get; set; }

    [SerializeField] private LayerMask collsionMask;
    public List<UnityAction<Collision2D>> HitEvents = new List<UnityAction<Collision2D>>();
    public List<UnityAction<Collider2D>> TriggerEnterEvents = new List<UnityAction<Collider2D>>();
    public List<UnityAction<Collider2D>> TriggerExitEvents = new List<UnityAction<Collider2D>>();

    protected virtual void OnCollisionEnter2D(Collision2D other)
    {
        // Null entries are skipped by the ?.Invoke, so an empty slot does not stop later handlers.
        foreach (var hitEvent in HitEvents)
        {
            hitEvent?.Invoke(other);
        }
    }

    protected void OnTriggerEnter2D(Collider2D other)
    {
        foreach (var triggerEnterEvent in TriggerEnterEvents)
        {
            triggerEnterEvent?.Invoke(other);
        }
    }

    protected void OnTriggerExit2D(Collider2D other)
    {
        foreach(var triggerExitEvent in TriggerExitEvents)
        {
            triggerExitEvent?.Invoke(other);
        }
    }

    /// <summary>
    /// The other object's position is cached before it is overwritten, which makes this a swap
    /// rather than both ending at this object's position.
    /// </summary>
    public virtual void ChangePosition(GameObject changeObject)
    {
        var changeObjectPosition = changeObject.transform.position;
        
        changeObject.transform.position = transform.position;
        transform.position = changeObjectPosition;
    }
}
