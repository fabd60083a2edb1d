/*
 * Contract for a weapon to attack from a transform, swap, drop, pick up, and draw its gizmos.
 */
using UnityEngine;

public interface IWeapon
{
    int WeaponKey();
    void Attack(Transform tr, Vector2 force, float flipx, int TargetLayer);
    void ChangeWeapon(GameObject obj);
    void DropWeapon(GameObject obj, Transform tr);
    void PickUpWeapon();
    void DrawGizmos(Transform tr, float flipx);
}
