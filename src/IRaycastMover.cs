using UnityEngine;

/// <summary>
/// A raycast body that moves itself and can be carried by a platform.
/// </summary>
public interface IRaycastMover
{
    Vector2 Move(Vector2 moveAmount);
    void MoveByPlatform(Vector2 moveAmount);
}
