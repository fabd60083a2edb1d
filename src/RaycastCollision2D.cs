/*
 * Moves a collider-backed body by raycasting against level geometry and reports contacts through
 * events. Move refreshes the ray origins inherited from RaycastController, snapshots the previous
 * CollisionInfo and resets the current one. It then sets facing, clips the horizontal and then the
 * vertical component against hits, translates the transform and raises events by comparing the two
 * snapshots. MoveByPlatform applies a carrier's displacement on top of the existing state, and
 * Teleport relocates the body, searching outward for a free spot when the target overlaps. The
 * remaining public methods are probes for ground, walls, ledges, steps and tiles that share
 * one-slot hit buffers, and Awake must run before any of them because it sets the masks, ray
 * spacing and ColliderSize.
 */
using VelvaBex.LayerMask;
using VelvaBex.RunTime;
using UnityEngine;

public class RaycastCollision2D : RaycastController, IRaycastMover
{
    /// <summary>
    /// 땅에 착지했을때 이벤트
    /// </summary>
    public event CollisionInfoEventHandler Landed = null;
    /// <summary>
    /// 상단 충돌했을 때 이벤트
    /// </summary>
    public event CollisionInfoEventHandler Aboved = null;
    /// <summary>
    /// 슬라이딩 이벤트
    /// </summary>
    public event CollisionInfoEventHandler WallHit = null;
    /// <summary>
    /// 슬라이딩 벽을 뗄 떄
    /// </summary>
    public event CollisionInfoEventHandler WallOff = null;
    /// <summary>
    /// 공중에서 낙하를 시작했을 때. ex)점프 하다가 최고점에서 내려오기 시작할 때. 벽을 잡다가 아래로 내려오기 시작할 때
    /// </summary>
    public event CollisionInfoEventHandler FirstFall = null;
    /// <summary>
    /// 땅에서 공중에 떴을 떄
    /// </summary>
    public event CollisionInfoEventHandler FirstAir = null;
    /// <summary>
    /// 벽 등반 시 모서리에 도달했을 때
    /// </summary>
    public event CollisionInfoEventHandler UpSideCornered = null;
    public System.Action OnStuck = null;

    #region 프로퍼티
    public Collider2D Collider => collider2D;

    public CollisionInfo CollisionInfo => collisionInfo;

    public CollisionInfo BeforeCollisionInfo => beforeCollisionInfo;

    public Vector3 GetCenter() => collider2D.bounds.center;

    /// <summary>
    /// Reports the clipped displacement from the last Move or MoveByPlatform; Teleport resets it to
    /// zero.
    /// </summary>
    public Vector2 MoveAmount => collisionInfo.moveAmount;

    public float TargetMoveSpeed { get; private set; }

    /// <summary>
    /// Derived from the side-ray spacing: a collider 1 unit tall with dstBetweenRays 0.25 gives 4
    /// side rays spaced 1/3 apart, so a step of about 1.67 units.
    /// </summary>
    public float maxStepHeight => HorizontalRaySpacing * 5;
    #endregion

    /// <summary>
    /// Single-slot buffers shared by every cast and overlap here: each query returns at most one
    /// result and overwrites the previous one, so hitBuffer[0] must be read before the next cast.
    /// </summary>
    protected RaycastHit2D[] hitBuffer = new RaycastHit2D[1];
    protected Collider2D[] colliderBuffer = new Collider2D[1];
    /// <summary>
    /// Probe directions for Teleport, tried in this order each round; Teleport subtracts them, so
    /// the up entry actually tests below the target first and the down entries test above it.
    /// </summary>
    protected readonly Vector3[] iterationDirection =
    {
        Vector3.up,
        Vector3.right + Vector3.up,
        Vector3.left + Vector3.up,
        Vector3.right,
        Vector3.left,
        Vector3.down,
        Vector3.right + Vector3.down,
        Vector3.left + Vector3.down
    };

    /// <summary>
    /// Current-step contact state, handed by ref to every event handler.
    /// </summary>
    protected CollisionInfo collisionInfo;
    /// <summary>
    /// Snapshot of the previous step, used to detect leaving the ground and to carry the ceiling
    /// flag over when there is no vertical move.
    /// </summary>
    protected CollisionInfo beforeCollisionInfo;
    protected LayerMask verticalCollisionMask;
    protected LayerMask horizontalCollisionMask;

    #region Unity Method

    /// <summary>
    /// Refreshes origins on enable so probes called before the first Move start from the current
    /// position.
    /// </summary>
    protected virtual void OnEnable()
    {
        UpdateRaycastOrigins();
    }

    protected override void Awake()
    {
        // base.Awake caches the collider first; CalculateRaySpacing reads its bounds and sets
        // ColliderSize, which UpdateRaycastOrigins needs for its corner offsets, so these calls
        // must stay in this order.
        base.Awake();
        // Side rays use the IgnorePlatform mask, while vertical rays use Default and give
        // Platform-layer hits special handling.
        horizontalCollisionMask = (LayerMask)GetCollisionLayerMask.IgnorePlatform;
        verticalCollisionMask = (LayerMask)GetCollisionLayerMask.Default;

        CalculateRaySpacing();
        UpdateRaycastOrigins();

        // ColliderSize stays at the Awake-time bounds size; Teleport, CheckBelow(pos) and
        // GetBottomCenterPosition use it as the body's box.
        ColliderSize = collider2D.bounds.size;
    }

    #endregion Unity Method

    #region Virtual Method
    public virtual Vector2 Move(Vector2 moveAmount)
    {
        // Origins must match the current position before any ray is cast.
        UpdateRaycastOrigins();

        // The snapshot is taken before Reset so CheckCollisionEvent can compare this step with the
        // last.
        beforeCollisionInfo = collisionInfo;
        collisionInfo.Reset();

        // Order matters: facing comes first because side rays cast along faceDir, and horizontal
        // clipping precedes vertical because vertical ray origins are offset by the already
        // clipped moveAmount.x.
        CheckFlip(ref moveAmount);
        HorizontalCollisions(ref moveAmount);
        VerticalCollisions(ref moveAmount);

        // Translate without a Space argument moves along the object's local axes, matching the
        // rotated RotUpDir and RotRightDir used by the rays.
        transform.Translate(moveAmount);

        collisionInfo.moveAmount = moveAmount;

        // Events fire after the move and after moveAmount is stored; handlers get collisionInfo by
        // ref, so a change they make to moveAmount is what Move returns.
        CheckCollisionEvent();

        return collisionInfo.moveAmount;
    }

    public virtual TeleportResult Teleport(Vector3 targetPosition)
    {
        // The default overload checks overlap against the IgnorePlatform mask.
        return Teleport(targetPosition, GetCollisionLayerMask.IgnorePlatform);
    }

    public virtual TeleportResult Teleport(Vector3 targetPosition, int collisionMask)
    {
        TeleportResult result = new TeleportResult();
        // targetPosition is treated as the desired collider center; if nothing overlaps there,
        // this offset is applied unchanged.
        Vector3 resultDirection = targetPosition - GetCenter();

        // The overlap box is tested skinWidth above the target, and any shifted result keeps this
        // lift.
        Vector3 checkPosition = targetPosition + Vector3.up * skinWidth;

        // Overlap uses the Awake-time size with zero angle, and with a one-slot buffer size is
        // only 0 or 1.
        int size = Physics2D.OverlapBoxNonAlloc(checkPosition, ColliderSize, 0, colliderBuffer, collisionMask);

        if (size > 0)
        {
            int tryCount = 0;
            var foundNoCollisionPosition = false;
            // Round 0 tests checkPosition itself in every direction; each later round moves the
            // probe 0.375 units further (0.015 × 25), so round 199 reaches about 74.6 units.
            const int maxTry = 200;
            const float iterationOffset = 25f;

            while (tryCount < maxTry && !foundNoCollisionPosition)
            {
                for (var index = 0; index < iterationDirection.Length; index++)
                {
                    // Diagonals are normalized, so all eight probes of a round sit at the same
                    // distance.
                    var retryPosition = checkPosition -
                                        iterationDirection[index].normalized * tryCount * skinWidth * iterationOffset;
                    var retrySize = Physics2D.OverlapBoxNonAlloc(retryPosition, ColliderSize, 0, colliderBuffer,
                        collisionMask);
                    if (retrySize == 0)
                    {
                        resultDirection = ((Vector2)retryPosition).Add(-Collider2D.bounds.center);
                        foundNoCollisionPosition = true;
                        // Any shifted spot sets IsWall; WallDirection is the table entry, which
                        // points opposite to the shift actually applied.
                        result.IsWall = true;
                        result.WallDirection = iterationDirection[index].normalized;
                        break;
                    }
                }

                // If no free spot turns up in 200 rounds, resultDirection keeps the unshifted
                // offset and the body still moves to the target.
                tryCount++;
            }
        }

        // Zeroing z keeps the move in the 2D plane, and clearing moveAmount keeps MoveAmount from
        // reporting a stale step.
        resultDirection.z = 0;
        collisionInfo.moveAmount = Vector2.zero;
        transform.Translate(resultDirection);
        result.ResultDirection = resultDirection;
        return result;
    }

    protected virtual void CheckFlip(ref Vector2 moveAmount)
    {
        // Facing changes only on a nonzero horizontal move outside wall climbing and dashing;
        // otherwise the previous faceDir stays, so side rays keep pointing the same way at rest.
        if (moveAmount.x != 0 && !collisionInfo.climbingWall && !collisionInfo.dashing)
        {
            collisionInfo.faceDir = (int)Mathf.Sign(moveAmount.x);
        }
    }

    protected virtual void HorizontalCollisions(ref Vector2 moveAmount)
    {
        // Side rays are cast toward faceDir even when moveAmount.x is zero.
        float faceDir = collisionInfo.faceDir;
        float stepRightDir = faceDir;
        float rayLength = Mathf.Abs(moveAmount.x) + skinWidth;

        // Below skinWidth the length is fixed at 0.06 so an adjacent wall is still detected at
        // rest: a move of 0.01 casts 0.06 units instead of 0.025.
        if (Mathf.Abs(moveAmount.x) < skinWidth)
        {
            rayLength = 0.06f;
        }

        for (int i = 0; i < HorizontalRayCount; i++)
        {
            // Rays climb from the bottom front corner by HorizontalRaySpacing: with 4 rays on a
            // height of 1 they start at 0, 1/3, 2/3 and 1 along RotUpDir.
            Vector3 rayOrigin = faceDir == -1 ? RayOrigins.bottomLeft : RayOrigins.bottomRight;
            var rightDir = RotRightDir * stepRightDir;
            rayOrigin += RotUpDir * (HorizontalRaySpacing * i);
            // On a ceiling climb the rays are limited to VerticalRayCount, start from a corner
            // picked by facing and by whether the right axis points world up, step downward in
            // world space and cast along world right.
            if (collisionInfo.climbingCeil)
            {
                if (i > VerticalRayCount - 1)
                {
                    break;
                }

                if (RotRightDir == Vector3.up)
                {
                    rayOrigin = faceDir > 0 ? RayOrigins.bottomRight : RayOrigins.topRight;
                }
                else
                {
                    rayOrigin = faceDir > 0 ? RayOrigins.topLeft : RayOrigins.bottomLeft;
                }

                rayOrigin += VerticalRaySpacing * i * Vector3.down;
                rightDir = Vector3.right * stepRightDir;
            }

            int size = Physics2D.RaycastNonAlloc(rayOrigin, rightDir, hitBuffer, rayLength, horizontalCollisionMask);
            Debug.DrawRay(rayOrigin, rightDir, Color.red);
            if (size > 0)
            {
                RaycastHit2D hit = hitBuffer[0];
                // A hit at distance 0 means the ray started inside a collider; it is skipped
                // instead of zeroing the move.
                if (hit.distance == 0)
                {
                    continue;
                }

                // Shortening the ray lets later rays accept only nearer hits, so the closest wall
                // sets the final clip.
                rayLength = hit.distance + skinWidth;
                // The move stops skinWidth short of the wall in faceDir: a hit at 0.4 gives 0.385,
                // and at rest with the 0.06 probe a wall 0.03 away yields a 0.015 step toward it.
                moveAmount.x = (hit.distance - skinWidth) * faceDir;

                // Bottom, middle and top rays set the corner flags; with 4 rays the middle is i =
                // 2, and with a single ray only the bottom branch runs.
                if (i == 0)
                {
                    collisionInfo.bottomLeft = faceDir == -1;
                    collisionInfo.bottomRight = faceDir == 1;
                }
                else if (i == HorizontalRayCount / 2)
                {
                    collisionInfo.centerLeft = faceDir == -1;
                    collisionInfo.centerRight = faceDir == 1;
                }
                else if (i == HorizontalRayCount - 1)
                {
                    collisionInfo.topLeft = faceDir == -1;
                    collisionInfo.topRight = faceDir == 1;
                }

                // Side flags, wall layer and tag come from the last accepted hit, which the
                // shrinking ray makes the nearest.
                collisionInfo.left = faceDir == -1;
                collisionInfo.right = faceDir == 1;
                collisionInfo.wallLayer = hit.collider.gameObject.layer;
                collisionInfo.wallTag = hit.collider.gameObject.tag;
            }
        }
    }

    protected virtual void VerticalCollisions(ref Vector2 moveAmount)
    {
        // With no vertical move no rays are cast: above carries over from the previous step and
        // below comes from CheckBelow's 0.0165-unit probes, cleared while dropping through a
        // platform.
        if (moveAmount.y == 0)
        {
            collisionInfo.above = beforeCollisionInfo.above;
            collisionInfo.below = CheckBelow() && !collisionInfo.fallingThroughPlatform;
            return;
        }

        float directionY = Mathf.Sign(moveAmount.y);
        // Rays reach an extra 3 × skinWidth (0.045) beyond the move.
        float rayLength = Mathf.Abs(moveAmount.y) + skinWidth * 3;

        for (int i = 0; i < VerticalRayCount; i++)
        {
            Vector3 rayOrigin = (directionY == -1 ? RayOrigins.bottomLeft : RayOrigins.topLeft);
            // Origins run along the edge from left to right and are shifted by the already clipped
            // moveAmount.x, so rays start where the body will be horizontally.
            rayOrigin += RotRightDir * (VerticalRaySpacing * i + moveAmount.x);

            var size = Physics2D.RaycastNonAlloc(rayOrigin, RotUpDir * directionY, hitBuffer, rayLength,
                verticalCollisionMask);
            if (size > 0)
            {
                RaycastHit2D hit = hitBuffer[0];
                // Platform hits get a second cast that excludes platforms; hit is a copy, so
                // overwriting hitBuffer leaves it intact.
                if (hit.collider.gameObject.layer == GetLayer.Platform)
                {
                    var size2 = Physics2D.RaycastNonAlloc(rayOrigin, RotUpDir * directionY, hitBuffer, rayLength,
                        GetCollisionLayerMask.IgnorePlatform);

                    // With no other collider behind it on this ray, the platform is one-way:
                    // rising through it or starting inside it is ignored, and on a moving platform
                    // that also starts a drop-through.
                    if (size2 == 0)
                    {
                        if (directionY == 1 || hit.distance == 0)
                        {
                            if (collisionInfo.movingPlatform)
                            {
                                collisionInfo.fallingThroughPlatform = true;
                            }

                            continue;
                        }

                        // While dropping through, the platform is ignored until the bottom edge is
                        // more than 2 units from GroundPosition.y, after which it blocks again.
                        if (collisionInfo.fallingThroughPlatform)
                        {
                            if (Mathf.Abs(collisionInfo.GroundPosition.y - RayOrigins.bottomLeft.y) > 2)
                            {
                                collisionInfo.fallingThroughPlatform = false;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }

                // Any hit that reaches here, including a platform with other geometry behind it,
                // ends the drop-through.
                if (collisionInfo.fallingThroughPlatform)
                {
                    collisionInfo.fallingThroughPlatform = false;
                }

                // Clipping happens only when the body is upright and not carried by a platform: a
                // hit at 0.2 while falling 0.5 sets moveAmount.y to -0.185, and a zero-distance
                // hit stops vertical movement.
                if (RotUpDir == Vector3.up)
                {
                    if (hit.distance != 0)
                    {
                        if (!collisionInfo.movingPlatform)
                        {
                            moveAmount.y = (hit.distance - skinWidth) * directionY;
                        }
                    }
                    else if (!collisionInfo.movingPlatform)
                    {
                        moveAmount.y = 0;
                    }
                }

                rayLength = hit.distance + skinWidth;

                // leftUp and rightUp record head contact on the leftmost and rightmost rays;
                // AdjustCornerOffsetOnJump uses them to find a one-sided bump.
                if (i == 0)
                {
                    collisionInfo.leftUp = directionY == 1;
                }
                else if (i == VerticalRayCount - 1)
                {
                    collisionInfo.rightUp = directionY == 1;
                }

                // below and above are set even when the body is rotated or on a moving platform,
                // where the move itself was not clipped.
                collisionInfo.below = directionY == -1;
                collisionInfo.above = directionY == 1;
                collisionInfo.groundLayer = hit.collider.gameObject.layer;
            }
        }
    }

    public void MoveByPlatform(Vector2 moveAmount)
    {
        // Applies a carrier's displacement without clearing contact state, so flags from the
        // body's own Move remain and this step's hits add to them; no events are raised.
        UpdateRaycastOrigins();

        beforeCollisionInfo = collisionInfo;
        collisionInfo = beforeCollisionInfo;

        // Facing is borrowed from the push so side rays face it, then restored after the move;
        // Mathf.Sign returns 1 for 0, so a purely vertical push casts right.
        collisionInfo.faceDir = (int)Mathf.Sign(moveAmount.x);

        HorizontalCollisions(ref moveAmount);
        VerticalCollisions(ref moveAmount);

        transform.Translate(moveAmount);

        collisionInfo.faceDir = beforeCollisionInfo.faceDir;

        collisionInfo.moveAmount = moveAmount;
        collisionInfo.movePlatformAmount = moveAmount;
        // While movingPlatform is set, vertical checks skip clipping and upward passes through
        // platforms start a drop-through.
        collisionInfo.movingPlatform = true;
    }

    protected virtual void CheckCollisionEvent()
    {
        // Conditions are checked on every call, so Landed, Aboved, WallHit and WallOff fire on
        // each step the state holds, not only when it changes.
        if (collisionInfo.below && collisionInfo.fallingThroughPlatform == false)
            Landed?.Invoke(ref collisionInfo);

        if (collisionInfo.above)
            Aboved?.Invoke(ref collisionInfo);

        if (collisionInfo.left || collisionInfo.right)
            WallHit?.Invoke(ref collisionInfo);
        else
            WallOff?.Invoke(ref collisionInfo);

        // While climbing a wall only UpSideCornered can fire, when moving up with side contact but
        // no top-ray contact on that side, and the leave-ground events are skipped.
        if (collisionInfo.climbingWall)
        {
            if (collisionInfo.moveAmount.y > 0)
            {
                if ((collisionInfo.right && !collisionInfo.topRight) || (collisionInfo.left && !collisionInfo.topLeft))
                {
                    UpSideCornered?.Invoke(ref collisionInfo);
                }
            }

            return;
        }

        // Leaving the ground this step raises FirstFall if not rising and FirstAir if rising.
        if (beforeCollisionInfo.below && !collisionInfo.below)
        {
            if (collisionInfo.moveAmount.y <= 0)
                FirstFall?.Invoke(ref collisionInfo);
            else
                FirstAir?.Invoke(ref collisionInfo);
        }
    }

    /// <summary>
    /// Tilemap 기준으로 발 밑의 인덱스 좌표를 월드 좌표로 변환해서 반환
    /// </summary>
    /// <returns></returns>
    public Vector2 GetGrondTilePoint()
    {
        // Uses RayOrigins from the last refresh, so results follow the position only after Move or
        // UpdateRaycastOrigins has run.
        return Singleton<GameManager>.Instance.PathFindingManager.TileGridCellToWorldPos(RayOrigins.bottomCenter);
    }

    /// <summary>
    /// Tilemap 기준으로 발 밑의 인덱스를 확인해서 (왼쪽, 오른쪽)에 따라 월드 좌표를 받환
    /// </summary>
    /// <returns></returns>
    public Vector2 GetDirectionTilePoint(int direction)
    {
        return Singleton<GameManager>.Instance.PathFindingManager.TileGridCellToWorldPos(RayOrigins.bottomCenter,
            direction);
    }

    public Vector2 GetTilePoint(Vector2 pos)
    {
        return Singleton<GameManager>.Instance.PathFindingManager.TileGridCellToWorldPos(pos);
    }

    /// <summary>
    /// 발 밑의 좌표는 알려주지않고 Tilemap 기준 발(직선,대각선) 밑에 땅이 있는지 확인
    /// </summary>
    /// <returns></returns>
    public Vector3? GetGroundPoint(int ignoreLayer = 0, float distance = 0.015f)
    {
        Vector3?
            result = null; // 변수와 null을 하나의 타입으로 선언하고 null로 초기화. ?을 사용한 변수 선언은 null을 기본값으로 가짐.

        // ignoreLayer is a bit mask removed from the Static mask, not a layer index; the default 0
        // removes nothing.
        int layerMask = GetCollisionLayerMask.Static & ~ignoreLayer;
        // Placeholders only; a point is returned only for a ray that hit.
        Vector3 leftPoint = Vector3.negativeInfinity;
        Vector3 rightPoint = Vector3.negativeInfinity;
        int leftSize = Physics2D.RaycastNonAlloc(RayOrigins.bottomLeft, Vector2.down, hitBuffer, distance, layerMask);
        Debug.DrawRay(RayOrigins.bottomLeft, Vector2.down * distance, Color.magenta, 1f);
        if (leftSize > 0)
        {
            leftPoint = hitBuffer[0].point;
        }

        int rightSize = Physics2D.RaycastNonAlloc(RayOrigins.bottomRight, Vector2.down, hitBuffer, distance, layerMask);
        Debug.DrawRay(RayOrigins.bottomRight, Vector2.down * distance, Color.magenta, 1f);
        if (rightSize > 0)
        {
            rightPoint = hitBuffer[0].point;
        }

        // When both corners touch ground, the higher contact wins; with neither, null is returned.
        if (leftSize > 0 && rightSize > 0)
        {
            result =
                leftPoint.y > rightPoint.y
                    ? leftPoint
                    : rightPoint; // ?: 엇갈린 지형에서 말단 캐릭터가 충돌하지 않고 통과하도록 더 위에 있는 raycast의 결과 반환
        }
        else if (leftSize > 0)
        {
            result = leftPoint;
        }
        else if (rightSize > 0)
        {
            result = rightPoint;
        }

        return result;
    }

    /// <summary>
    /// 현재 보고있는 방향의 벽 도달했을 때 벽의 위치 반환
    /// </summary>
    /// <returns></returns>
    public Vector3? GetWallPoint(Vector3 dir, float rayLength = 0.06f, bool isCheckDoor = false)
    {
        UpdateRaycastOrigins();
        // Sign(0) is 1, so a zero dir.x probes right; only one ray, from the bottom front corner,
        // is cast.
        Vector3 rightDir = Vector3.right * Mathf.Sign(dir.x);
        var wallSize = Physics2D.RaycastNonAlloc(rightDir.x == 1 ? RayOrigins.bottomRight : RayOrigins.bottomLeft,
            rightDir,
            hitBuffer, Mathf.Abs(rayLength),
            GetCollisionLayerMask.Static);
        if (wallSize > 0)
        {
            // Door hits count only when isCheckDoor is true; otherwise the probe reports no wall.
            if (hitBuffer[0].collider.gameObject.layer == GetLayer.Door)
            {
                if (isCheckDoor == false)
                {
                    return null;
                }
            }

            return (Vector3?)hitBuffer[0].point;
        }

        return null;
    }

    public bool CheckAbove()
    {
        var aboveRightSize =
            Physics2D.RaycastNonAlloc(RayOrigins.topRight, Vector2.up, hitBuffer, 0.06f, GetCollisionLayerMask.IgnorePlatform);
        var aboveLeftSize =
            Physics2D.RaycastNonAlloc(RayOrigins.topLeft, Vector2.up, hitBuffer, 0.06f, GetCollisionLayerMask.IgnorePlatform);

        // Counts from both 0.06-unit head rays are summed, so either corner touching counts.
        return aboveRightSize + aboveLeftSize > 0;
    }

    public bool CheckBelow(Vector3 pos)
    {
        // pos is taken as the collider center; rays go down 0.0165 units from its bottom-left and
        // then its bottom-right corner.
        var origin = pos + Vector3.left * ColliderSize.x * 0.5f + Vector3.down * ColliderSize.y * 0.5f;
        var rightSize = Physics2D.RaycastNonAlloc(origin, Vector2.down, hitBuffer, 0.0165f,
            GetCollisionLayerMask.Default);
        origin.x += ColliderSize.x;
        var leftSize = Physics2D.RaycastNonAlloc(origin, Vector2.down, hitBuffer, 0.0165f, GetCollisionLayerMask.Default);

        return rightSize + leftSize > 0;
    }

    public bool CheckBelow()
    {
        // Each probe reaches 0.0015 past skinWidth below a bottom corner.
        var rightSize =
            Physics2D.RaycastNonAlloc(RayOrigins.bottomLeft, Vector2.down, hitBuffer, 0.0165f,
                GetCollisionLayerMask.Default);
        var leftSize =
            Physics2D.RaycastNonAlloc(RayOrigins.bottomRight, Vector2.down, hitBuffer, 0.0165f, GetCollisionLayerMask.Default);

        return rightSize + leftSize > 0;
    }

    /// <summary>
    /// endPos를 기준으로 하는 바닥의 끝(도착 지점이 왼쪽으로 갈때는 바닥의 오른쪽 끝이 도착 지점 / 도착 지점이 오른쪽으로 갈때는 바닥의 왼쪽 끝이 도착 지점)을 체크하고 true, false 반환
    /// </summary>
    public bool CheckWallAndGroundEdgePoint(ref Vector3 endPos, Vector3 dir, float wallCheckDistance = 5f)
    {
        // On success only endPos.x is changed; y and z stay as passed.
        var pos = GetGroundEdgeOffsetByDirection(dir, wallCheckDistance);
        if (pos != null)
        {
            endPos.x = pos.Value.x;
            return true;
        }
        else
        {
            return false;
        }
    }

    public Vector3 CheckGroundPath(Vector3 startPos, Vector3 endPos, float offset = 0)
    {
        // Walks one unit at a time from startPos toward endPos; xDistance truncates, so a 3.7 gap
        // checks offsets 0 to 3.
        int faceDir = (int)(Mathf.Sign(endPos.x - startPos.x));
        int xDistnace = (int)(Mathf.Abs(endPos.x - startPos.x));
        Vector3 result = startPos;
        for (int i = 0; i <= xDistnace; i++)
        {
            Vector3 curPos = startPos + (Vector3Int.right * faceDir * i);
            if (Singleton<GameManager>.Instance.PathFindingManager.CheckTileMapArea(curPos) == true)
            {
                result = curPos;
            }
            else
            {
                // The first cell outside the tile map area stops the walk, pulled back by offset
                // toward the start, with y and z from startPos; if startPos itself fails, the
                // result is startPos.x minus faceDir × offset.
                result.x = curPos.x - faceDir * offset;
                break;
            }
        }

        return result;
    }

    public Vector3? GetGroundEdgeOffsetByDirection(Vector3 dir, float edgeCheckDistance = 0.06f)
    {
        float groundCheckDistance = 0.06f;

        Vector3? result = null;

        Vector3 rightDir = Vector3.right * Mathf.Sign(dir.x);
        // The probe point sits edgeCheckDistance ahead of the bottom front corner.
        Vector3 wallCheckPos = (rightDir.x == 1 ? RayOrigins.bottomRight : RayOrigins.bottomLeft).Translate(0) +
                               rightDir * Mathf.Abs(edgeCheckDistance);

        var wallPos = GetWallPoint(dir, edgeCheckDistance);
        // A wall within reach moves the probe skinWidth in front of it and makes that point the
        // fallback result; doors are ignored here.
        if (wallPos != null)
        {
            wallCheckPos =
                wallPos.Value - rightDir * skinWidth; // raycast는 레이의 시작 지점 콜라이더를 감지하지 못함. 조금 뒤에서 쏘기 시작해 감지되도록 보정
            result = wallCheckPos;
        }

        int size = Physics2D.RaycastNonAlloc(wallCheckPos, Vector2.down, hitBuffer, groundCheckDistance,
            GetCollisionLayerMask.Default);

        // With no ground 0.06 below the probe, it drops 0.06 and casts back toward the body as far
        // as bottomCenter's x; a hit is the ledge's side face, returned as its x with y and z
        // zero, and a miss returns the wall point or null.
        if (size == 0)
        {
            wallCheckPos += Vector3.down * groundCheckDistance;

            int dirSize = Physics2D.RaycastNonAlloc(wallCheckPos, -rightDir, hitBuffer,
                Mathf.Abs(RayOrigins.bottomCenter.x - wallCheckPos.x),
                GetCollisionLayerMask.Default);

            if (dirSize > 0)
            {
                result = new Vector3(hitBuffer[0].point.x, 0, 0);
            }

            return result;
        }
        else
        {
            // Ground under the probe wins over any wall point and is returned skinWidth below the
            // hit point.
            result = hitBuffer[0].point - (Vector2)Vector3.up * skinWidth;
            return result;
        }
    }

    /// <summary>
    /// 캐릭터가 움직여야할 방향의 지형 끝을 찾음.
    /// </summary>
    public Vector3? CheckGroundEdgeOffsetByDirection(float edgeCheckDistance = 0.06f)
    {
        float groundCheckDistance = 0.06f;

        Vector3? result = null;

        // Same probe as GetGroundEdgeOffsetByDirection, with the direction taken from the current
        // faceDir.
        Vector3 rightDir = Vector3.right * collisionInfo.faceDir;
        Vector3 wallCheckPos = (rightDir.x == 1 ? RayOrigins.bottomRight : RayOrigins.bottomLeft).Translate(0) +
                               rightDir * Mathf.Abs(edgeCheckDistance);

        var wallPos = GetWallPoint(rightDir, edgeCheckDistance);
        if (wallPos != null)
        {
            wallCheckPos =
                wallPos.Value - rightDir * skinWidth; // raycast는 레이의 시작 지점 콜라이더를 감지하지 못함. 조금 뒤에서 쏘기 시작해 감지되도록 보정
            result = wallCheckPos;
        }

        int size = Physics2D.RaycastNonAlloc(wallCheckPos, Vector2.down, hitBuffer, groundCheckDistance,
            GetCollisionLayerMask.Default);

        if (size == 0)
        {
            wallCheckPos += Vector3.down * groundCheckDistance;

            int dirSize = Physics2D.RaycastNonAlloc(wallCheckPos, -rightDir, hitBuffer,
                Mathf.Abs(RayOrigins.bottomCenter.x - wallCheckPos.x),
                GetCollisionLayerMask.Default);

            if (dirSize > 0)
            {
                result = new Vector3(hitBuffer[0].point.x, 0, 0);
            }

            return result;
        }
        else
        {
            result = hitBuffer[0].point - (Vector2)Vector3.up * skinWidth;
            return result;
        }
    }

    public bool CheckWallandGround(Vector3 dir, float checkDistance = 0.06f)
    {
        Vector3 rightDir = Vector3.right * Mathf.Sign(dir.x);
        Vector3 wallCheckPos = (rightDir.x == 1 ? RayOrigins.bottomRight : RayOrigins.bottomLeft).Translate(0) +
                               rightDir * Mathf.Abs(checkDistance);

        // True when a wall is within checkDistance or no ground lies 0.06 below the point that far
        // ahead; false only for open, supported ground.
        var wallPos = GetWallPoint(dir, checkDistance);
        if (wallPos != null)
        {
            return true;
        }

        int size = Physics2D.RaycastNonAlloc(wallCheckPos, Vector2.down, hitBuffer, 0.06f,
            GetCollisionLayerMask.Default);

        if (size == 0)
        {
            return true;
        }

        return false;
    }

    public bool TryClimbStep(Vector2 moveAmount)
    {
        if (moveAmount.x == 0)
        {
            return false;
        }

        // The forward ray starts maxStepHeight above the front bottom corner and follows faceDir
        // along world right, not the sign of moveAmount.x.
        Vector2 rayPosition = (collisionInfo.faceDir < 0 ? RayOrigins.bottomLeft : RayOrigins.bottomRight) +
                              Vector2.up * (maxStepHeight); 
        
        float rayLength = Mathf.Abs(moveAmount.x) + 0.06f;
        var size = Physics2D.RaycastNonAlloc(rayPosition,
            Vector2.right * collisionInfo.faceDir, hitBuffer, rayLength,
            horizontalCollisionMask);

        if (size == 0)
        {
            // A clear ray lifts the body the full maxStepHeight at once; true means the lift
            // happened.
            transform.Translate(Vector3.up * maxStepHeight);
        }

        return size == 0;
    }

    public Vector3 AdjustCornerOffsetOnJump()
    {
        // Acts only on a head bump that does not cover both edge rays; leftUp alone pushes right,
        // and anything else pushes left.
        if (collisionInfo.above == false || (collisionInfo.rightUp && collisionInfo.leftUp))
        {
            return Vector3.zero;
        }

        float dir = collisionInfo.leftUp ? 1 : -1;
        // The offset is VerticalRaySpacing × VerticalRayCount, so width 1 with 4 rays gives 4/3 ≈
        // 1.33 units; Teleport resolves overlap at the new spot, and the returned value is this
        // intended offset, not Teleport's actual shift.
        Vector3 adjustOffset = Vector3.right * dir * VerticalRaySpacing * VerticalRayCount;
        Teleport(GetCenter() + adjustOffset);

        UpdateRaycastOrigins();

        return Vector3.right * dir * VerticalRaySpacing * VerticalRayCount;
    }

    public Vector3 StickToGround(float distance = 0.015f)
    {
        UpdateRaycastOrigins();
        var groundPosition = GetGroundPoint(distance: distance);

        //두 레이캐스트(left,right)가 땅에 닿지 않는 경우임
        if (groundPosition == null)
        {
            return Vector3.zero;
        }
        
        // Puts the bottom skinWidth above the found ground: a bottom 0.012 above ground gives
        // -0.003, so the body moves up 0.003.
        float value = RayOrigins.bottomCenter.y - groundPosition.Value.y - skinWidth;
        transform.Translate(Vector3.down * value);

        return Vector3.down * value;
    }

    public void Flip(float dirX)
    {
        // Sets facing unconditionally, bypassing CheckFlip's climbing and dashing guard; 0 faces
        // right.
        collisionInfo.faceDir = (int)Mathf.Sign(dirX);
    }

    public Vector3 GetBottomCenterPosition()
    {
        // Uses the world-aligned bounds and the Awake-time height, unlike RayOrigins.bottomCenter,
        // which follows rotation.
        return collider2D.bounds.center -
               new Vector3(0, ColliderSize.y * 0.5f, 0); //외부에서 가져갈 position에 y값만 절반만큼 빼주면 그게 footpoint
    }

    public void SetTargetMoveSpeed(float speed)
    {
        TargetMoveSpeed = speed;
    }
    #endregion Virtual Method
}
