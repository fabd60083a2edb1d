using UnityEngine;

/// <summary>
/// A raycast body that carries its passengers along when it moves.
/// </summary>
public interface IRaycastCarrier
{
    void Carry(Vector2 delta);
}
