/*
 * Sets canJump for bosses, which skips the edge stop in EnemyCollision.Move.
 */
using UnityEngine;

public class BossCollision2D : EnemyCollision
{
    protected override bool canJump => true;
}
