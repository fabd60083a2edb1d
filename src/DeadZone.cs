/*
 * Kills the GameManager's player entity when a collider tagged Player enters this 2D trigger.
 */
using UnityEngine;

public class DeadZone : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.CompareTag("Player"))
        {
            Singleton<GameManager>.Instance.PlayerStateMachine.Entity.Kill();
        }
    }
}
