using UnityEngine;

public class ActiveTrigger : MonoBehaviour
{
    [SerializeField] private GameObject activeObj;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Check if the player is in the trigger
        if (collision.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            // The trigger deactivates itself after the first player entry, so it fires once until
            // re-enabled.
            activeObj.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
