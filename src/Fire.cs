/*
 * A fire zone that starts repeating delayed damage on the player or an enemy when it enters the
 * trigger, and stops that damage on exit. Enemies it has damaged are kept in a list. On disable it
 * stops their damage and the player's.
 */
using System.Collections.Generic;
using Enemy.StateMachine;
using UnityEngine;


public class Fire : MonoBehaviour
{
    [SerializeField] private float damageTime; 
    [SerializeField] private float enemyDamage; 
    [SerializeField] private int playerDamage; 

    
    /// <summary>
    /// Enemies currently inside, so OnDisable can stop their damage.
    /// </summary>
    List<EnemyStateMachine> enemies = new List<EnemyStateMachine>();
    private bool isPlayerInside;
    
    /// <summary>
    /// Entering starts repeating damage every damageTime; the player takes playerDamage and
    /// enemies take enemyDamage.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            // The player is resolved through GameManager, not from the entering collider.
            GameManager.Instance.PlayerStateMachine.Entity.RequestDelayedDamage(new DamageInfo { Amount = playerDamage },damageTime);
            isPlayerInside = true;
        }
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Enemy)
        {
            var enemyStateMachine = GameManager.Instance.GetEnemy(other.transform);
            // Colliders on the enemy layer with no registered state machine are ignored.
            if (enemyStateMachine == null)
            {
                return;
            }
            enemyStateMachine.Entity.RequestDelayedDamage(new DamageInfo { Amount = enemyDamage },damageTime);
            // The list is not deduplicated: an enemy entering with two colliders is added twice,
            // and each exit removes one entry.
            enemies.Add(enemyStateMachine);
        }
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            GameManager.Instance.PlayerStateMachine.Entity.StopRequestDelayedDamage();
            isPlayerInside = false;
        }
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Enemy)
        {
            var enemyStateMachine = GameManager.Instance.GetEnemy(other.transform);
            if (enemyStateMachine == null)
            {
                return;
            }
            enemyStateMachine.Entity.StopRequestDelayedDamage();
            enemies.Remove(enemyStateMachine);
        }
    }
    
    private void OnDisable()
    {
        foreach(var enemy in enemies)
        {
            // Skips destroyed enemies and those with no damage coroutine running.
            if (enemy && enemy.Entity.delayedDamageCoroutine != null)
            {
                enemy.Entity.StopRequestDelayedDamage();
            }
        }

        // The player's damage coroutine is stopped only while the player is inside this fire.
        if (isPlayerInside && GameManager.Instance.PlayerStateMachine.Entity.delayedDamageCoroutine != null)
        {
            GameManager.Instance.PlayerStateMachine.Entity.StopRequestDelayedDamage();
        }
    }
}
