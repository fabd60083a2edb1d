/*
 * Tracks the player's collision state on top of the raycast collision base: movement, enemy
 * push-back, teleport snapping onto walls and ceilings, and the jump, dash, coyote and wall-hold
 * timers. A state machine calls UpdateCollision each frame. It passes in its current state and
 * gets back that state, possibly changed to Sit or Climb. It also counts the timers down by its
 * own time scale. Action methods such as Jump, Dash, Land, ClimbJump and Reset change the
 * CollisionType, the flags and the timers, and several of them swap the layer masks through
 * SetCollisionMask. The base collisionInfo struct is the shared state these methods read and
 * write.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using VelvaBex;
using LayerMask = VelvaBex.LayerMask;
using static RaycastCollision2D;

public class PlayerCollision2D : RaycastCollision2D
{
    [FoldoutGroup("래퍼런스")]
    [SerializeField] private PlayerPhysicsProfile physicsProfile;

    #region Properties
    /// <summary>
    /// Last action category set by the action methods; UpdateCollision and CheckFlip read it, for
    /// example to turn ClimbJump back into Jump or to lock the facing direction.
    /// </summary>
    public PlayerCollisionType CollisionType { get; private set; }
    public float DashTime { get; private set; }
    /// <summary>
    /// Counts up from 0 after Dash while a move flag is active; ResetDash sets it to DashTime so
    /// DashRadio reads 1.
    /// </summary>
    public float DashingTime { get; private set; }
    public bool CanAirJump { get; private set; } = true;
    public bool CanDash { get; private set; } = true;
    public float CoyoteTime { get; private set; } // 코요테 타임
    public float WallHoldingTime { get; private set; } = 0f;
    public float ClimbJumpTime { get; private set; } = 0f;
    public bool ClimbConditionFlag { get; private set; } = false;
    /// <summary>
    /// Scales frame time in Move and ClimbJump, while UpdateCollision uses the state machine's
    /// TimeScale instead.
    /// </summary>
    public float TimeScale { get; set; } = 1f; // 블루타임 TimeScale에 따라 값 변화

    /// <summary>
    /// True when grounded, on a ceiling or wall, or while coyote time is still positive, so a jump
    /// is allowed briefly after leaving a ledge.
    /// </summary>
    public bool CanJump {
        get { return collisionInfo.below || collisionInfo.climbingCeil || collisionInfo.climbingWall || CoyoteTime > 0; }
    }

    public bool CanWallHold {
        get { return WallHoldingTime > 0; }
    }

    /// <summary>
    /// Dash progress from 0 to 1; for example DashingTime 0.05 with DashTime 0.2 gives 0.25, and
    /// Clamp01 caps it at 1 once the dash runs long.
    /// </summary>
    public float DashRadio { get { return Mathf.Clamp01(DashingTime / DashTime); } }
    #endregion

    /// <summary>
    /// Picks which pair of horizontal and vertical layer masks SetCollisionMask applies.
    /// </summary>
    public enum CollisionMaskType
    {
        Defult,
        Teleport,
    }

    #region Start
    protected override void Awake()
    {
        base.Awake();
        // BoxCollider2D 기반이면 ColliderSize 자동 세팅
        if (Collider2D is BoxCollider2D box)
        {
            // Copies the box's size so ColliderSize matches the collider used by the overlap
            // checks and by ResetClimbCeil.
            ColliderSize = box.size;
        }
    }
    #endregion

    #region Getter & Setter

    public void SetCollisionMask(CollisionMaskType maskType)
    {
        switch (maskType)
        {
            case CollisionMaskType.Defult: // 기본 마스크
                // Default pair: horizontal casts use the IgnorePlatform mask and vertical casts
                // use the default mask, so only vertical casts can meet platforms.
                horizontalCollisionMask = LayerMask.GetCollisionLayerMask.IgnorePlatform;
                verticalCollisionMask = LayerMask.GetCollisionLayerMask.Default;
                break;
            case CollisionMaskType.Teleport: // 텔레포트 시 마스크
                // Teleport pair clears the Platform bits from both masks; DashAttack applies it,
                // and ResetDash and PlatformDown switch back to Default.
                horizontalCollisionMask = LayerMask.GetCollisionLayerMask.IgnorePlatform & ~LayerMask.GetLayerMasks.Platform;
                verticalCollisionMask = LayerMask.GetCollisionLayerMask.IgnorePlatform & ~LayerMask.GetLayerMasks.Platform;
                break;
        }
    }
    #endregion

    #region Update
    public PlayerStateType UpdateCollision(PlayerStateMachine playerStateMachine)
    {
        PlayerStateType playerState = playerStateMachine.CurrentStateType;

        // 앉기 및 오르기 예외 처리
        CheckSit(playerStateMachine, ref playerState);
        // Runs after CheckSit, so a climb contact overrides a Sit result for the same frame.
        CheckClimb(playerStateMachine, ref playerState);

        // 코요테 타임 줄이기
        if (CoyoteTime > 0)
            CoyoteTime -= Time.deltaTime * playerStateMachine.TimeScale;

        // Timers can dip slightly below zero, because each one is only decremented while it is
        // positive; CanWallHold and CanJump test for greater than zero.
        if (WallHoldingTime > 0)
            WallHoldingTime -= Time.deltaTime * playerStateMachine.TimeScale;

        if (ClimbJumpTime > 0) // 벽 점프 한 직후 업데이트 되지 않도록
            ClimbJumpTime -= Time.deltaTime * playerStateMachine.TimeScale;
        else
        {
            // Once ClimbJumpTime runs out, a ClimbJump collision type falls back to Jump, which
            // lets CheckFlip update the facing direction again.
            if (CollisionType == PlayerCollisionType.ClimbJump)
            {
                CollisionType = PlayerCollisionType.Jump;
                ClimbJumpTime = 0;
            }
        }

        // 대쉬 상태하고 움직이는 힘이 있으면 Dash 리셋 불가
        if (playerStateMachine.CheckPhysicsFlag(PlayerPhysicsFlags.GravityDirectionMove) || playerStateMachine.CheckPhysicsFlag(PlayerPhysicsFlags.DirectionMove))
        {
            // Dash progress only advances while a directional move flag is set; if no move flag is
            // set, DashRadio stays where it was.
            DashingTime += Time.deltaTime * playerStateMachine.TimeScale;
        }

        return playerState;
    }

    // 플레이어와 적과 접촉 시 약한 밀림 & 충돌 박스 차단
    public override Vector2 Move(Vector2 moveAmount)
    {
        // Returns the base move result, with any enemy push added and divided by the scaled frame
        // time.
        Vector2 result = base.Move(moveAmount);

        if (CheckEnemyContact(1f))
        {
            // CheckEnemyContact has just filled colliderBuffer, so the first overlap found is the
            // enemy used here.
            Collider2D enemyCollider = colliderBuffer[0];

            Enemy.StateMachine.EnemyStateMachine enemy =
                GameManager.Instance.GetEnemy(enemyCollider.transform);

            if (enemy != null && enemy.CurrentStateType != EnemyStateType.RunAway)
            {
                // A positive diff means the player is right of the enemy, so the push goes right,
                // away from it.
                float diff = GetCenter().x - enemy.Collision2D.GetCenter().x;
                float dist = Mathf.Abs(diff);

                // 거리가 가까울수록 강하도록 동적으로 조정
                float dynamicPower = 1f / Mathf.Max(dist, 0.1f);
                // Worked values: a distance of 0.05 is raised to 0.1 and gives 10, clamped to 5;
                // 0.5 gives 2; 2 gives 0.5, raised to 1.
                dynamicPower = Mathf.Clamp(dynamicPower, 1f, 5f); // 너무 세지지 않도록 제한

                // Drag 영향을 실제로 적용 (FacingDir 유지)
                // The returned value gets the push as applied, scaled by frame time.
                int prevFace = collisionInfo.faceDir;
                result += base.Move(new Vector2(diff * physicsProfile.EnemyDrag * dynamicPower, 0f) * Time.deltaTime * TimeScale);
                // base.Move may update faceDir from the push direction, so the value saved before
                // it is put back.
                collisionInfo.faceDir = prevFace; // 방향 원래대로 유지
            }
        }

        float deltaTime = Time.deltaTime * TimeScale;
        if (Mathf.Approximately(deltaTime, 0f))
            return Vector2.zero; // 방어적 코드: 0으로 나누기 방지

        float inverseDeltaTime = 1f / deltaTime;
        // For example, a result of (0.1, 0) with a scaled frame time of 0.02 returns (5, 0).
        return result * inverseDeltaTime;
    }

    private void SnapToPixel() // 즉시 픽셀 스냅
    {
        // Positions are rounded on each axis to the nearest multiple of this size, for example x
        // 1.03 becomes 1.0.
        const float pixelSize = 0.0625f; // 1픽셀당 0.0625 유닛 (16px 기준)

        if (pixelSize > 0)
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Round(pos.x / pixelSize) * pixelSize;
            pos.y = Mathf.Round(pos.y / pixelSize) * pixelSize;
            transform.position = pos;
        }
    }

    // 천장에 스냅 시도
    private bool TrySnapCeiling(
        Vector3 origin,
        float maxDistance,
        int mask,
        float dirY)
    {
        // 1) 충돌 검사: 한 번만 레이캐스트
        int count = Physics2D.RaycastNonAlloc(
            origin, Vector2.up, hitBuffer, maxDistance, mask);
        // Casts straight up in world space from the given origin and uses only the first hit
        // stored in hitBuffer.
        if (count > 0)
        {
            RaycastHit2D hit = hitBuffer[0];

            // 2) 오르기 플래그
            collisionInfo.climbingCeil = true;

            // 3) 충돌 지점 + SkinWidth 만큼 보정
            if (hit.distance != 0f)
            {
                // Moves up by the gap minus SkinWidth so the body stops one skin width short of
                // the ceiling; a zero distance skips the move.
                float adjust = hit.distance - SkinWidth;
                Move(Vector3.up * adjust);
            }

            // 4) 시각 보정 & 면 뒤집기
            Flip(-Mathf.RoundToInt(dirY));

            // Faces opposite to dirY, which callers pass as the teleport's horizontal sign,
            // because the body is rotated upside down on the ceiling.
            return true;
        }
        return false;
    }

    // 벽 타기
    public void Teleport(Vector3 targetPosition, int collisionMask, bool isStuck)
    {
        // Air jump and wall-hold time are restored before the base teleport runs, whichever
        // surface the player lands on.
        CanAirJump = true; // 공중 점프 초기화
        WallHoldingTime = physicsProfile.WallHoldingTime;

        // The base teleport moves the body and reports whether a wall was hit, that wall's
        // direction and the travel direction.
        TeleportResult result = Teleport(targetPosition, collisionMask);

        if (!isStuck)
        {
            if (result.IsWall && result.WallDirection != Vector3.down)
            {
                UpdateRaycastOrigins();

                // 양옆
                if (result.WallDirection.x != 0) // 텔포 방향이랑 똑같은 방향의 x체크
                {
                    float hitSign = Mathf.Sign(result.WallDirection.x);

                    // Rays start at the top corner on the wall side and step down by
                    // HorizontalRaySpacing, each reaching half the collider height toward the
                    // wall.
                    for (int i = 0; i < HorizontalRayCount; i++)
                    {
                        Vector3 start = hitSign == 1 ? RayOrigins.topRight : RayOrigins.topLeft;
                        start -= RotUpDir * (HorizontalRaySpacing * i);
                        Vector3 dir = RotRightDir * hitSign;
                        int hitCount = Physics2D.RaycastNonAlloc(start, dir, hitBuffer,
                            Collider2D.bounds.extents.y, collisionMask);
                        if (hitCount > 0)
                        {
                            var hitInfo = hitBuffer[0];
                            // Moves to within SkinWidth of the wall and down by the offset of the
                            // ray that hit.
                            Vector3 clampValue = new Vector3((hitInfo.distance - SkinWidth) * hitSign, -HorizontalRaySpacing * i);
                            Move(clampValue);
                            UpdateRaycastOrigins();
                            // A HardWall hit leaves the loop without climbing, so execution
                            // continues to the ground stick and the final flip.
                            if (hitBuffer[0].transform.gameObject.layer == LayerMask.GetLayer.HardWall)
                                break;

                            Flip(result.WallDirection.x);

                            ClimbWall();
                            // Returns early so the final flip does not override the facing set
                            // toward the wall.
                            return;
                        }
                    }
                }
                else // 위 아래
                {
                    float hitSign = Mathf.Sign(result.ResultDirection.x);

                    // Turns the body 270 or 90 degrees around z according to the travel direction,
                    // so it can lie flat against a floor or ceiling.
                    transform.localEulerAngles = hitSign == 1 ? new Vector3(0, 0, 270) : new Vector3(0, 0, 90);
                    UpdateRaycastOrigins();
                    // If the rotated box overlaps a StuckLayer collider, the rotation is undone
                    // and the code searches sideways for a wall to stand against.
                    if (Physics2D.OverlapBoxNonAlloc(GetCenter(), Collider2D.bounds.size,
                        0, colliderBuffer, LayerMask.GetCollisionLayerMask.StuckLayer) > 0)
                    {
                        transform.localEulerAngles = Vector3.zero;
                        collisionInfo.climbingCeil = false;
                        UpdateRaycastOrigins();

                        Vector3? wallPointSign = GetWallPoint(Vector3.right, Collider2D.bounds.extents.y * 1.5f);
                        Vector3? wallPointNSign = GetWallPoint(Vector3.left, Collider2D.bounds.extents.y * 1.5f);

                        // 아래에 벽이 있는 경우
                        if (wallPointSign.HasValue)
                        {
                            // Offset from the bottom-right ray origin to the found wall point, so
                            // that corner lands on it.
                            Vector3 offset = VelvaBex.RunTime.Vector.Add((Vector2)wallPointSign.Value, (Vector3)(-RayOrigins.bottomRight));
                            Move(offset);
                            UpdateRaycastOrigins();
                            return;
                        }
                        // 위에 벽이 있는 경우
                        else if (wallPointNSign.HasValue)
                        {
                            Vector3 offset = VelvaBex.RunTime.Vector.Add((Vector2)wallPointNSign.Value, (Vector3)(-RayOrigins.bottomLeft));
                            Move(offset);
                            UpdateRaycastOrigins();
                            return;
                        }
                    }
                    else
                    {
                        // Tries three ceiling cast origins in turn: side center, then bottom
                        // corner, then top corner, each reaching 1.5 times half the collider
                        // width.
                        Vector3 sidePoint = hitSign == 1 ? RayOrigins.centerLeft : RayOrigins.centerRight;
                        if (!TrySnapCeiling(sidePoint, Collider2D.bounds.extents.x * 1.5f,
                                LayerMask.GetCollisionLayerMask.IgnorePlatform, hitSign))
                        {
                            Vector3 bottomPoint = hitSign == 1 ? RayOrigins.bottomLeft : RayOrigins.bottomRight;
                            if (!TrySnapCeiling(bottomPoint, Collider2D.bounds.extents.x * 1.5f,
                                    LayerMask.GetCollisionLayerMask.IgnorePlatform, hitSign))
                            {
                                Vector3 topPoint = hitSign == 1 ? RayOrigins.topLeft : RayOrigins.topRight;
                                if (!TrySnapCeiling(topPoint, Collider2D.bounds.extents.x * 1.5f,
                                        LayerMask.GetCollisionLayerMask.IgnorePlatform, hitSign))
                                {
                                    // No ceiling was found from any origin, so the rotation is
                                    // undone and all climb flags are cleared.
                                    transform.localEulerAngles = Vector3.zero;
                                    ResetClimb();
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (isStuck)
            {
                // A wall within 1 unit in the wall direction pushes the body back by three skin
                // widths, away from that wall.
                Vector3? wallPoint = GetWallPoint(result.WallDirection, 1);
                if (wallPoint.HasValue)
                    transform.Translate(-result.WallDirection.normalized * SkinWidth * 3);
            }
        }

        // Bottom면이 텔레포트 방향이라면
        if (result.WallDirection.y < 0) // 천장 흡착 중 텔포 --> 스냅 위치 보정
        {
            // A wall direction with negative y means the teleport ended against a floor, so the
            // body is set onto the ground within maxStepHeight.
            StickToGround(maxStepHeight);
        }

        // On a ceiling the body is rotated, so the travel direction is inverted to keep the
        // visible facing correct.
        Flip(result.ResultDirection.x * (collisionInfo.climbingCeil ? -1 : 1));
    }

    public void ResetGroundPosition()
    {
        collisionInfo.GroundPosition = GetCenter();
    }
    #endregion

    #region Physics Event

    void CheckSit(PlayerStateMachine stateMachine, ref PlayerStateType PlayerState)
    {
        // Sitting is checked only while grounded and not attacking, dashing or throwing.
        if (CollisionInfo.below && !stateMachine.CheckStateFlag(PlayerStateFlags.Attack) && !stateMachine.CheckStateFlag(PlayerStateFlags.Dash) && stateMachine.CurrentStateType != PlayerStateType.Throw)
        {
            // Holding down sits, unless a platform drop is in progress; letting go of down returns
            // a Sit collision type to Idle.
            if (stateMachine.inputController.InputY == -1 && !CollisionInfo.fallingThroughPlatform)
            {
                CollisionType = PlayerCollisionType.Sit;
                PlayerState = PlayerStateType.Sit;
            }
            else if (CollisionType == PlayerCollisionType.Sit && stateMachine.inputController.InputY == 0)
            {
                CollisionType = PlayerCollisionType.Idle;
            }
        }
    }

    // 오르기
    void CheckClimb(PlayerStateMachine stateMachine, ref PlayerStateType PlayerState)
    {
        // 던지기 중일 때는 벽타기 이벤트 발생 X
        if (PlayerState == PlayerStateType.Throw)
            return;

        // 벽타기 이벤트 발생 조건 추가
        if ((CollisionInfo.climbingWall || CollisionInfo.climbingCeil)
            && !stateMachine.CheckStateFlag(PlayerStateFlags.Dead)
            && !stateMachine.CheckStateFlag(PlayerStateFlags.Attack)
            && !stateMachine.CheckStateFlag(PlayerStateFlags.Dash))
        {
            // Only the returned state changes here; the collision type stays as it was.
            PlayerState = PlayerStateType.Climb;
        }
    }

    public void ResetClimb()
    {
        collisionInfo.climbingWall = false;
        collisionInfo.fallingThroughPlatform = false;

        // Also clears the ceiling flag and rotation, so callers need only this one call to leave
        // any climb.
        ResetClimbCeil();
    }

    public void ResetClimbCeil()
    {
        collisionInfo.climbingCeil = false;

        // 회전 상태 보정
        if (transform.localEulerAngles.z != 0)
        {
            transform.localEulerAngles = Vector3.zero;
            // Undoing the rotation moves the body down by half the collider height; for example a
            // height of 2 moves it by (0, -1).
            Move(ColliderSize.y * Vector3.down * 0.5f);
        }
    }

    public void ResetDash()
    {
        // Dash is only recharged here when grounded; otherwise Land recharges it on touching down.
        if (collisionInfo.below) CanDash = true;
        CollisionType = PlayerCollisionType.Idle;
        DashingTime = DashTime;
        collisionInfo.dashing = false;
        SetCollisionMask(CollisionMaskType.Defult);
    }

    public void Land()
    {
        // Resources are restored only on the frame after being airborne, not on every grounded
        // frame.
        if (beforeCollisionInfo.below == false)
        {
            CanAirJump = true;
            CanDash = true;
            CoyoteTime = 0;
            collisionInfo.climbingWall = false;
            WallHoldingTime = physicsProfile.WallHoldingTime;
            CollisionType = PlayerCollisionType.Idle;
        }
    }

    public void Coyote()
    {
        // Frame count turned into seconds; for example 6 frames with a fixed step of 0.02 gives
        // 0.12.
        CoyoteTime = physicsProfile.CoyoteTimeFrame * Time.fixedDeltaTime;
    }

    public void Dash(float duration)
    {
        CanDash = false;
        CollisionType = PlayerCollisionType.Dash;
        DashingTime = 0;
        // DashTime is the divisor in DashRadio, so the duration given here sets how quickly that
        // ratio reaches 1.
        DashTime = duration;
        collisionInfo.dashing = true;
    }

    public void DashAttack()
    {
        CollisionType = PlayerCollisionType.DashAttack;
        // Uses the Teleport mask pair, so a dash attack passes through platforms until ResetDash
        // restores the default pair.
        SetCollisionMask(CollisionMaskType.Teleport);
    }

    public bool PlatformDown()
    {
        // A platform drop can start only while grounded, and the default masks are applied before
        // the ground search.
        if (!collisionInfo.below)
            return false;

        SetCollisionMask(CollisionMaskType.Defult);

        Vector3? groundPoint = GetGroundPoint(LayerMask.GetLayerMasks.Ground, 1);
        if (groundPoint != null)
        {
            // The ground found up to 1 unit away is stored as the landing position, and
            // fallingThroughPlatform makes CheckSit ignore the down input.
            collisionInfo.GroundPosition = groundPoint.Value;
            collisionInfo.fallingThroughPlatform = true;
            CollisionType = PlayerCollisionType.Falling;
            return true;
        }

        return false;
    }

    public void Attack()
    {
        CollisionType = PlayerCollisionType.Attack;
    }

    public void Airing()
    {
        CollisionType = PlayerCollisionType.Airing;
    }

    public void Jump()
    {
        CoyoteTime = 0;
        CollisionType = PlayerCollisionType.Jump;
    }

    public void AirJump()
    {
        CanAirJump = false;
        CollisionType = PlayerCollisionType.AirJump;
    }

    public void ClimbWall()
    {
        collisionInfo.climbingWall = true;
        collisionInfo.fallingThroughPlatform = true;
        ClimbConditionFlag = false; // 생성 후 방향 바꿀때까지 false
        // WallPosition is reset to the collider center only when it lies more than 0.1
        // horizontally from it.
        if (Mathf.Abs(collisionInfo.WallPosition.x - Collider2D.bounds.center.x) > 0.1f) // 스냅위치 초기화
            collisionInfo.WallPosition = Collider2D.bounds.center;
    }

    public void UpCornerJump()
    {
        ResetClimb();
        CollisionType = PlayerCollisionType.UpCornerJump;
    }

    protected override void CheckFlip(ref Vector2 moveAmount)
    {
        //moveAmount.x가 0이면 면을 변경하지 않음 (X 연산을 최대한 간소화 하기 위해)
        if (moveAmount.x != 0)
        {
            // Facing is locked during corner jumps, climb jumps and wall climbing so that sliding
            // along a wall or flying away from it does not turn the player.
            if (CollisionType != PlayerCollisionType.UpCornerJump &&
                CollisionType != PlayerCollisionType.ClimbJump &&
                !collisionInfo.climbingWall)
            {
                collisionInfo.faceDir = (int)Mathf.Sign(moveAmount.x);
            }
        }
    }

    // 벽타기 조건에 충족하는가
    public bool CheckWallClimb()
    {
        // Climbing needs the player airborne, touching at a top corner, and against a wall that is
        // not a HardWall, a Platform or tagged Door.
        if (!CollisionInfo.below)
        {
            if (CollisionInfo.topRight || CollisionInfo.topLeft)
            {
                if (CollisionInfo.wallLayer != LayerMask.GetLayer.HardWall && CollisionInfo.wallLayer != LayerMask.GetLayer.Platform)
                {
                    return CollisionInfo.wallTag != "Door";
                }
            }
        }
        return false;
    }
    public bool CheckWall()
    {
        // True when either bottom corner reports contact.
        return (CollisionInfo.bottomLeft || CollisionInfo.bottomRight) ? true : false;
    }

    public void ClimbJump(out Vector2 moveAmount)
    {
        ClimbJumpTime = physicsProfile.WallClimbJumpTime;
        CollisionType = PlayerCollisionType.ClimbJump;
        ClimbConditionFlag = true;
        CanAirJump = true;
        ResetClimb();

        // climbSign is -1 for a wall on the left; the jump faces and moves away from the wall, so
        // a left wall gives positive x.
        float climbSign = CollisionInfo.left ? -1 : 1;
        Flip(-climbSign);

        moveAmount = physicsProfile.WallClimbJump;
        moveAmount.x *= -climbSign;
        // Stores the first frame's displacement, scaled by frame time, while the caller receives
        // the per-second vector.
        collisionInfo.moveAmount = moveAmount * Time.deltaTime * TimeScale;
    }

    public void Hit()
    {
        CollisionType = PlayerCollisionType.Hit;
    }

    public bool IsClimb()
    {
        return collisionInfo.climbingWall || collisionInfo.climbingCeil;
    }

    public void Reset()
    {
        // ResetDash runs last, so the collision type ends as Idle and the default masks are
        // restored.
        WallHoldingTime = physicsProfile.WallHoldingTime;
        collisionInfo.fallingThroughPlatform = false;
        CoyoteTime = 0;
        ResetClimb();
        ResetDash();
    }

    public bool CheckEnemyContact(float scale = 1f)
    {
        // The overlap box is the collider size widened along x by scale, centered on the player.
        return Physics2D.OverlapBoxNonAlloc(GetCenter(), ColliderSize + Vector2.right * scale, 0, colliderBuffer, LayerMask.GetLayerMasks.Enemy) > 0;
    }

    public bool CheckAttackEnemyContact(PlayerStateMachine player)
    {
        // Widens the box by the combat profile's check size, so enemies slightly out of body
        // contact still count for attacks.
        return Physics2D.OverlapBoxNonAlloc(GetCenter(), ColliderSize + player.combatProfile.ClosestEnemyCeckBoxSize
            , 0, colliderBuffer, LayerMask.GetLayerMasks.Enemy) > 0;
    }
    #endregion
}
