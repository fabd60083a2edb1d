/*
 * Shows ShopStand when a collider on the Player layer enters this trigger and hides it when such a
 * collider leaves.
 */
using UnityEngine;
using VelvaBex.RunTime;
using VelvaBex.LayerMask;

public class ShopStandTrigger : MonoBehaviour
{
    public GameObject ShopStand;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == GetLayer.Player)
        {
            ShopStand.SetActive(true);
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == GetLayer.Player)
        {
            ShopStand.SetActive(false);
        }
    }
}
