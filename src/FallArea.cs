/*
 * A trigger volume that deals FallDamage, with no source, to a collider on the player layer when
 * it enters, then moves that object to spawnPoint. In the editor, a wire sphere marks the spawn
 * point when one is set.
 */
using UnityEngine;

public class FallArea : MonoBehaviour
{
    [SerializeField] private Transform spawnPoint;
    [SerializeField] private int FallDamage;
    
    private void OnDrawGizmos()
    {
        if (spawnPoint != null)
        {
            Gizmos.DrawWireSphere(spawnPoint.transform.position, 0.5f);
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            collision.gameObject.GetComponent<InGameEntity>().RequestDamage(new DamageInfo
            {
                Amount = FallDamage,
                Source = null
            });
            collision.gameObject.transform.position = spawnPoint.position;
        }
    }
}
