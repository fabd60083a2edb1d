/*
 * Result data holding a direction, a wall flag and a wall direction; the parameterless constructor
 * leaves them at zero and false.
 */
using UnityEngine;

public class TeleportResult
{
    public Vector3 ResultDirection;
    public bool IsWall;
    public Vector3 WallDirection = Vector3.zero;

    public TeleportResult()
    {
    }
    
    public TeleportResult(Vector3 resultDirection, Vector3 wallDirection, bool isWall)
    {
        ResultDirection = resultDirection;
        WallDirection = wallDirection;
        IsWall = isWall;
    }
}
