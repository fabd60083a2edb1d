/*
 * Starts the player's reposition coroutine on this component whenever a collider on the "Player"
 * layer enters.
 */
using UnityEngine;

public class RePositionTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Player"))
        {
            return;
        }

        StartCoroutine(Singleton<GameManager>.Instance.PlayerStateMachine.PlayerRePosition());
    }
}
