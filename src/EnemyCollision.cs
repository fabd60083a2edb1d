/*
 * Provides enemy movement collision on top of RaycastCollision2D, along with the CollisionInfo
 * struct it uses. Move adds an edge stop for enemies that cannot jump, and while dashing it uses
 * the move's own direction as faceDir during the base move. Dash, UpdateCollision and ResetDash
 * share DashTime and DashingTime to track dash progress as a 0–1 ratio.
 * CheckShurikenOffsetPosition works out the player's displacement toward a target point near this
 * enemy, snapping that point to this enemy's foot height or to raycast hits.
 */
using VelvaBex.RunTime;
using UnityEngine;

[System.Serializable]
public struct CollisionInfo
{
    public bool above, below;
    public bool left, right;

    public bool topLeft, topRight;
    public bool centerLeft, centerRight;
    public bool bottomLeft, bottomRight;

    public bool leftUp, rightUp;

    public bool dashing, climbingCeil,climbingWall;

    public Vector2 moveAmount;
    public Vector2 movePlatformAmount;
    
    public int faceDir;
    public bool fallingThroughPlatform;
    public bool movingPlatform;

    public string wallTag;
    public int wallLayer;
    public int groundLayer;

    public Vector3 WallPosition;
    public Vector3 GroundPosition;
    
    /// <summary>
    /// Leaves faceDir, dashing, climbingCeil, climbingWall, fallingThroughPlatform,
    /// movePlatformAmount, WallPosition and GroundPosition untouched, so their values carry over
    /// between resets.
    /// </summary>
    public void Reset()
    {
        above = below = false;
        left = right = false;
        centerLeft = centerRight = false;
        topLeft = topRight = false;
        bottomLeft = bottomRight = false;
        leftUp = rightUp = false;
        movingPlatform = false;
        wallLayer = 0;
        wallTag = "";
        groundLayer = 0;
        moveAmount = Vector2.zero;
    }
}

public class EnemyCollision : RaycastCollision2D
{
    public float DashTime { get; private set; }
    public float DashingTime { get; private set; }
    /// <summary>
    /// For example, after Dash(0.5) with DashingTime at 0.25, the ratio is 0.5; Clamp01 holds it at
    /// 1 once DashingTime passes DashTime.
    /// </summary>
    public  float DashRadio => Mathf.Clamp01(DashingTime / DashTime);
    public void Initialize()
    {
        collider2D = GetComponent<Collider2D>();
    }
    protected override void Awake()
    {
        base.Awake();
        horizontalCollisionMask = VelvaBex.LayerMask.GetCollisionLayerMask.Default;
        verticalCollisionMask = VelvaBex.LayerMask.GetCollisionLayerMask.Default;
    }
    #region 대쉬
    protected int beforeFaceDir;
    public override Vector2 Move(Vector2 moveAmount)
    {
        // 낭떨어지 체크
        if (!canJump)
        {
            // This applies only when canJump is false: a true result from CheckWallandGround with
            // a 0.06 margin zeroes horizontal movement for this step, while vertical movement
            // still applies.
            if (CheckWallandGround(moveAmount, 0.06f))
            {
                moveAmount.x = 0f;
            }
        }
        if (collisionInfo.dashing)
        {
            // During a dash, base.Move sees the sign of moveAmount.x as faceDir, and the old value
            // is restored afterwards. Because Mathf.Sign(0) is 1, a dash step with no x movement
            // uses faceDir 1.
            beforeFaceDir = collisionInfo.faceDir;
            collisionInfo.faceDir = (int)Mathf.Sign(moveAmount.x);
        }
        
        Vector2 result = base.Move(moveAmount);

        if (collisionInfo.dashing)
        {
            collisionInfo.faceDir = beforeFaceDir;
        }
        
        return result;
    }
    public void UpdateCollision(float movementSpeed)
    {
        // Progress scales with movementSpeed: at speed 2 and a 1/60 s frame, each call adds about
        // 0.033, so a 0.5 s dash reaches ratio 1 in 15 frames. This method never clears dashing;
        // only ResetDash does.
        DashingTime += Time.deltaTime * movementSpeed;
    }
    public void Dash(float duration)
    {
        DashingTime = 0f;
        DashTime = duration;
        collisionInfo.dashing = true;
    }
    public void ResetDash()
    {
        // Setting DashingTime equal to DashTime puts DashRadio at 1, provided DashTime is above
        // zero.
        DashingTime = DashTime;
        collisionInfo.dashing = false;
    }
    #endregion
    
    // 이동범위 확인
    public Vector2 GetGroundPoint(float dirX)
    {
        if (dirX == 0)
        {
            return RayOrigins.bottomCenter;
        }
        else if (dirX > 0)
        {
            return RayOrigins.bottomRight;
        }
        else
        {
            return RayOrigins.bottomLeft;
        }
    }

    /// <summary>
    /// Defaults to false, so base enemies get the edge stop in Move.
    /// </summary>
    protected virtual bool canJump { get; set; }

    public Vector3 CheckShurikenOffsetPosition(PlayerCollision2D playerCollision, float offset, ref Vector3 endPos)
    {
        // startPos is the player's center. The method returns endPos minus startPos, the offset to
        // move the player by, and endPos also comes back through ref.
        Vector3 startPos = playerCollision.GetCenter();
        
        Vector3 dir = (endPos - startPos);
        // Adding 180 maps dir to an angle: straight right gives 180, straight down gives 90, and
        // straight up gives 270, the same heading as -90.
        float angle = 180f + Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        float sign  = Mathf.Sign(dir.x);
        
        // When the player's feet are within 1 unit of this enemy's foot height, the point is
        // placed at foot height, offset units to the side dir points to. For example, sign +1,
        // offset 2, enemy bottom center (5,0) and player size (1,2) give (7,0), which becomes
        // (6.5,1) after the final shift if the edge check leaves it unchanged.
        if (Mathf.Abs(playerCollision.RayOrigins.bottomCenter.y - RayOrigins.bottomCenter.y) < 1f)
        {
            endPos = (Vector3)RayOrigins.bottomCenter + Vector3.right * (sign * offset);
            CheckWallAndGroundEdgePoint( ref endPos, dir, offset);
            // Moves the point half a player width back toward the start and half a player height
            // up, so endPos becomes a player center standing on that point.
            endPos += new Vector3(playerCollision.ColliderSize.x * 0.5f * (-sign), playerCollision.ColliderSize.y * 0.5f);
        }
        else
        {
            Vector3 circleDir = dir.normalized;
            // Casts one ray from this enemy's center along dir, offset units long, on the default
            // mask; the branches below use only hitBuffer[0].
            int numHits = Physics2D.RaycastNonAlloc((Vector2)GetCenter(),
                circleDir,
                hitBuffer,
                offset,
                VelvaBex.LayerMask.GetCollisionLayerMask.Default);

            if (VelvaBex.RunTime.Math.IsAngleInSector(angle, 90, 60))
            {
                
                // Downward target: if the ray hit something or its end stays above this enemy's
                // feet, endPos moves to the hit point (when there is one) at foot height, and
                // offset becomes its horizontal distance from the enemy's center. Otherwise the
                // passed-in endPos is kept.
                if (numHits > 0 || GetCenter().y + circleDir.y * offset > RayOrigins.bottomCenter.y)
                {
                    if (numHits > 0)
                        endPos = hitBuffer[0].point;
                    endPos.y = RayOrigins.bottomCenter.y;
                    offset = Mathf.Abs(GetCenter().x - endPos.x);
                }
                 CheckWallAndGroundEdgePoint(ref endPos, dir, offset);
                endPos += new Vector3(playerCollision.ColliderSize.x * 0.5f * (-sign), playerCollision.ColliderSize.y * 0.5f);
            }
            else if (VelvaBex.RunTime.Math.IsAngleInSector(angle, -90, 60))
            {
                // Upward target: the hit point or the full ray end is used with no edge check, and
                // the shift goes down half a height so the player's top sits at that point.
                if (numHits > 0)
                {
                    endPos = hitBuffer[0].point;
                    
                }
                else
                {
                    endPos = GetCenter() + dir.normalized * offset;
                }
                endPos += new Vector3(playerCollision.ColliderSize.x * 0.5f * (-sign), -playerCollision.ColliderSize.y * 0.5f);
            }
            else
            {
                // Sideways target: a hit above the incoming endPos is used at foot height.
                // Otherwise, a downward dir places the point on the ground beside the enemy, and
                // an upward dir places it at the ray end.
                if (numHits > 0 && hitBuffer[0].point.y > endPos.y)
                {
                    endPos = hitBuffer[0].point;
                    endPos.y =  RayOrigins.bottomCenter.y;
                }
                else
                {
                    if (dir.y < 0)
                    {
                        endPos = (Vector3)RayOrigins.bottomCenter + Vector3.right * (sign * offset);
                    }
                    else
                    {
                        endPos = GetCenter() + dir.normalized * offset;
                    }
                    
                }
                CheckWallAndGroundEdgePoint(ref endPos, dir, offset);
                endPos += new Vector3(playerCollision.ColliderSize.x * 0.5f * (-sign), playerCollision.ColliderSize.y * 0.5f);
            }
        }
        
        return endPos - startPos;
    }
    
    public Collider2D[] CheckEnemyContact(float scale = 1)
    {
        // 닿았다고 판정할 범위
        return Physics2D.OverlapBoxAll(GetCenter(), ColliderSize * scale, 0, VelvaBex.LayerMask.GetLayerMasks.Enemy);
    }
}
