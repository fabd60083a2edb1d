/*
 * Waypoint offsets are turned into world positions once, and each frame the platform advances an
 * eased fraction along the current segment at a speed scaled by the time manager. Non-cyclic paths
 * reverse the waypoint array in place, with isReversed tracking the direction. Cyclic paths wrap
 * the index instead. On each arrival the platform fires OnDestinationReached, waits WaitTime, and
 * halts when IsStopped is set, until MovePlatform restarts it. The frame delta goes first to
 * passenger detection and then to MovePassengers, which moves the passenger and decides whether it
 * is crushed. Only the segment index and direction are persisted, and only after an arrival.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using VelvaBex.LayerMask;
using static VelvaBex.LayerMask.GetCollisionLayerMask;
using UnityEngine.Events;
using FMODUnity;
using FMOD.Studio;
using Sirenix.OdinInspector;

/// <summary>
/// Moves along waypoints each LateUpdate and drags or pushes at most one passenger by its share of
/// the same delta, then reports whether that passenger is crushed through OnStuck.
/// </summary>
public class PlatformController : RaycastController, IRaycastCarrier, ITimeObject, IDataPersistence
{
    /// <summary>
    /// One detected passenger: the delta it should receive, the platform face it touches, and
    /// whether it moves in the pass before or after the platform translates.
    /// </summary>
    private struct PassengerMovement
    {
        public Transform transform;
        public Vector3 velocity;
        public PassengerSide passengerSide;
        public bool moveBeforePlatform;

        public enum PassengerSide
        {
            Right,
            Left,
            Top,
            Bottom,
        }

        public PassengerMovement(Transform _transform, Vector3 _velocity, PassengerSide side,
            bool _moveBeforePlatform)
        {
            transform = _transform;
            velocity = _velocity;
            passengerSide = side;
            moveBeforePlatform = _moveBeforePlatform;
        }
    }

    /// <summary>
    /// Layers that the overlap boxes and rays treat as possible passengers.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public LayerMask PassengerMask;
    /// <summary>
    /// Offsets from the platform's position at the time the waypoints are first built; converted
    /// once by SettingWayPoints.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public Vector3[] LocalWaypoints;
    /// <summary>
    /// World units per second along a segment; it is divided by the segment length to get progress
    /// per second.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public float Speed;
    /// <summary>
    /// When true the path wraps from the last waypoint to the first; otherwise the array is
    /// reversed at the end.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public bool Cyclic;
    /// <summary>
    /// Copied into isStopped at Awake and on every arrival, so true makes the platform halt at each
    /// waypoint until MovePlatform is called.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public bool IsStopped;
    /// <summary>
    /// Pause after an arrival or a restart, and also the duration of the light fades.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")] public float WaitTime;
    [FoldoutGroup("변수", "[편집 관련]")] public List<SpriteRenderer> Lights;
    /// <summary>
    /// Ease uses EaseAmount + 1 as its exponent, so 0 gives linear motion and larger values give a
    /// stronger ease-in-out.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]"), Range(0, 2)] public float EaseAmount;

    [FoldoutGroup("변수", "[애니메이션 관련]"), SerializeField]
    private Ease lightEasing = DG.Tweening.Ease.OutBack;

    [FoldoutGroup("변수", "[애니메이션 관련]"), SerializeField, Range(0, 1)]
    private float radius = 1;
    [FoldoutGroup("래퍼런스", "[애니메이션 관련]"), SerializeField]
    private List<GameObject> wheels;

    /// <summary>
    /// Applied each frame as degrees by Transform.Rotate.
    /// </summary>
    private float angularVelocity;
    public float TimeScale { get; private set; } = 1;
    public bool IsLoaded { get; set; } = true;
    [FoldoutGroup("[이벤트 관련]", "")]
    public UnityEvent OnPlatformStart;
    [FoldoutGroup("[이벤트 관련]", "")]
    public UnityEvent OnDestinationReached;

    // 런타임에만 사용되는 변수 -------------------------
    public Vector3[] GlobalWaypoints => globalWaypoints;
    /// <summary>
    /// World positions. Non-cyclic direction changes reverse this array in place, so indices always
    /// run in the current travel direction.
    /// </summary>
    private Vector3[] globalWaypoints;
    /// <summary>
    /// Start of the current segment; the segment ends at the next index, modulo the length.
    /// </summary>
    private int fromWaypointIndex;
    private bool isReversed;
    /// <summary>
    /// Raw progress along the segment, from 0 to 1, before easing.
    /// </summary>
    private float percentBetweenWaypoints;
    /// <summary>
    /// Movement is suppressed until Time.time reaches this value.
    /// </summary>
    private float nextMoveTime;
    private bool isStopped;
    /// <summary>
    /// IsMoving from the previous frame, used to return the looping sound on the frame the platform
    /// stops.
    /// </summary>
    private bool previousMovingState;
    public bool IsMoving { get; private set; }
    public Collider2D Collider => collider2D;
    [FoldoutGroup("엔티티 변수", "[빌트인 정보]"), SerializeField]
    private string id;
    public string ID { get => id; set { id = value; } }
    EventInstance movingPlatformSound;
    /// <summary>
    /// Displacement for this frame in world units, not a per-second rate.
    /// </summary>
    protected Vector3 velocity;
    /// <summary>
    /// Makes SettingWayPoints run only once, so a LoadData call after Awake reuses the waypoints
    /// built from the starting position.
    /// </summary>
    private bool isSettingWayPoints;
    public bool IsDataChanged { get; set; }

    /// <summary>
    /// Cleared and refilled by every Carry call; each probe returns after adding one entry.
    /// </summary>
    private List<PassengerMovement> passengerMovement = new List<PassengerMovement>();
    /// <summary>
    /// Caches the RaycastCollision2D lookup per passenger transform, including null results, so
    /// GetComponent runs once per transform.
    /// </summary>
    private Dictionary<Transform, RaycastCollision2D> passengerDictionary =
        new Dictionary<Transform, RaycastCollision2D>();
    /// <summary>
    /// Single-slot buffers: every overlap and ray query here can report at most one collider.
    /// </summary>
    private Collider2D[] colliderBuffer = new Collider2D[1];
    private RaycastHit2D[] hitBuffer = new RaycastHit2D[1];

    /// <summary>
    /// Ray spacing and origins must exist before passenger probing, and the waypoints are anchored
    /// to the position the platform has at Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        CalculateRaySpacing();
        UpdateRaycastOrigins();

        SettingWayPoints();

        isStopped = IsStopped;
    }

    /// <summary>
    /// Registers with the time manager, which then drives OnTimeScaleChanged.
    /// </summary>
    private void Start()
    {
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
    }

    /// <summary>
    /// A stopped platform is released with its lights on and starts after WaitTime. A moving one
    /// turns around mid-segment.
    /// </summary>
    public void MovePlatform()
    {
        if (isStopped)
        {
            ControlLights(true);
            nextMoveTime = Time.time + WaitTime;
            isStopped = false;
            PlatformStart();
        }
        else
        {
            // In cyclic mode the index may exceed the array here; the modulo in
            // CalculatePlatformMovement wraps it. Otherwise the path is reversed in place.
            if (Cyclic)
            {
                // For example, on segment 0→1 at 0.3 this becomes segment 1→2 at 0.7.
                fromWaypointIndex++;
            }
            else
            {
                Array.Reverse(globalWaypoints);
                isReversed = !isReversed;
                // Remaps the same segment into the reversed array. With 4 waypoints on segment
                // 1→2, the new index is 4-2-1 = 1, and that segment now runs from the old 2 to the
                // old 1.
                fromWaypointIndex = globalWaypoints.Length - 2 - fromWaypointIndex;
            }
            // Ease(1-p) equals 1-Ease(p), so flipping the progress keeps the platform at the same
            // spot when the segment is reversed.
            percentBetweenWaypoints = 1.0f - percentBetweenWaypoints;
        }
    }

    protected virtual void PlatformStart()
    {
        OnPlatformStart?.Invoke();
    }

    private void PlatformLightAnimation(SpriteRenderer spriteRenderer, bool isOn)
    {
        // Fades sprite alpha to full or to zero over WaitTime.
        float endValue = isOn ? 1 : 0;
        spriteRenderer.DOFade(endValue, WaitTime).SetEase(lightEasing);
    }

    /// <summary>
    /// Passengers are probed from the ray origins at the pre-move position, then moved around the
    /// platform's own translation.
    /// </summary>
    protected virtual void LateUpdate()
    {
        velocity = CalculatePlatformMovement();

        IsMoving = velocity != Vector3.zero;
        if (previousMovingState && !IsMoving)
        {
            // Hands the looping sound back to the pool on the first frame the delta becomes zero.
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform);
        }

        if (IsMoving)
        {
            PlaySound();
        }

        Carry((Vector2)velocity);

        MovePassengers(true);
        transform.Translate(velocity, Space.World);

        RotateWheels();

        MovePassengers(false);

        previousMovingState = IsMoving;
    }

    /// <summary>
    /// Spins the wheels in proportion to the distance moved, reversed for leftward motion.
    /// </summary>
    protected void RotateWheels()
    {
        if (wheels == null || wheels.Count == 0) return;

        // Mathf.Sign returns 1 for zero, so purely vertical motion spins the wheels as if moving
        // right. For example, a delta of (0.1, 0) with radius 0.5 gives 0.2 degrees per frame.
        angularVelocity = Mathf.Sign(velocity.x) * (velocity.magnitude / radius);

        foreach (var wheel in wheels)
        {
            if (wheel != null)
                wheel.transform.Rotate(Vector3.forward, angularVelocity, Space.Self);
        }
    }

    /// <summary>
    /// Starts the looping sound only when the current instance is not already playing, so calling
    /// this every moving frame borrows one instance at a time.
    /// </summary>
    protected virtual void PlaySound()
    {
        movingPlatformSound.getPlaybackState(out PLAYBACK_STATE playbackState);

        if (playbackState == PLAYBACK_STATE.PLAYING) return;

        EventReference pingSfx;
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("MovingPlatform", out pingSfx);

        movingPlatformSound = Singleton<FmodSfxPool>.Instance.Borrow(pingSfx, transform, true, false, false);
        movingPlatformSound.start();
    }

    /// <summary>
    /// Only refreshes the passenger list; the passenger is moved later by MovePassengers.
    /// </summary>
    public void Carry(Vector2 delta)
    {
        CalculatePassengerMovement(delta);
    }

    /// <summary>
    /// Computes x^a / (x^a + (1-x)^a). Example with EaseAmount 1 and x = 0.25: 0.0625 / (0.0625 +
    /// 0.5625) = 0.1. The ends map to 0 and 1.
    /// </summary>
    private float Ease(float x)
    {
        float a = EaseAmount + 1;
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    /// <summary>
    /// Returns the delta from the current position to the eased point on the segment, or zero while
    /// waiting or stopped.
    /// </summary>
    private Vector3 CalculatePlatformMovement()
    {
        if (Time.time < nextMoveTime || isStopped) return Vector3.zero;

        // MovePlatform and the arrival step can push the index past the end in cyclic mode; this
        // wraps it back.
        if (Cyclic) fromWaypointIndex %= globalWaypoints.Length;

        var nextWaypointIndex = (fromWaypointIndex + 1) % globalWaypoints.Length;
        var distanceBetweenWaypoints =
            Vector3.Distance(globalWaypoints[fromWaypointIndex], globalWaypoints[nextWaypointIndex]);

        // For example, a segment 4 units long at Speed 2 with a 0.02 s frame and TimeScale 1 gains
        // 0.01 of progress.
        percentBetweenWaypoints += TimeScale * Time.deltaTime * Speed / distanceBetweenWaypoints;
        // Clamping makes the final frame land exactly on the waypoint.
        percentBetweenWaypoints = Mathf.Clamp01(percentBetweenWaypoints);
        var easedPercent = Ease(percentBetweenWaypoints);

        var newPosition = Vector3.Lerp(globalWaypoints[fromWaypointIndex], globalWaypoints[nextWaypointIndex],
            easedPercent);

        if (percentBetweenWaypoints >= 1)
        {
            percentBetweenWaypoints = 0;
            fromWaypointIndex++;

            if (!Cyclic)
            {
                // With waypoints A, B, C, arriving at C makes the index 2. The array becomes C, B,
                // A and the index 0, so the next segment is C→B.
                if (fromWaypointIndex >= globalWaypoints.Length - 1)
                {
                    fromWaypointIndex = 0;
                    Array.Reverse(globalWaypoints);
                    isReversed = !isReversed;
                }
            }

            DestinationReached();
            IsDataChanged = true;

            // Re-reads the inspector flag so a platform set to stop halts at every waypoint.
            isStopped = IsStopped;
            nextMoveTime = Time.time + WaitTime;

            ControlLights(false);
        }

        return newPosition - transform.position;
    }

    protected virtual void DestinationReached()
    {
        OnDestinationReached?.Invoke();
    }

    private void MovePassengers(bool beforeMovePlatform)
    {
        // The directions come from the platform's own delta; Mathf.Sign treats zero as positive.
        float directionX = Mathf.Sign(velocity.x);
        float directionY = Mathf.Sign(velocity.y);

        foreach (var passenger in passengerMovement)
        {
            if (!passengerDictionary.ContainsKey(passenger.transform))
                passengerDictionary.Add(passenger.transform, passenger.transform.GetComponent<RaycastCollision2D>());

            if (passengerDictionary[passenger.transform] == null) continue;
            // Selects the entries for the current pass, before or after the platform translates.
            if (passenger.moveBeforePlatform != beforeMovePlatform) continue;

            var collision = passengerDictionary[passenger.transform];

            // 벽 밑에 있는 대상은 움직임 연산 제외 (벽타는 상태라면)
            if (passenger.passengerSide == PassengerMovement.PassengerSide.Bottom && collision.CollisionInfo.climbingWall)
                continue;

            // The passenger is moved first; the checks below only decide whether that move crushed
            // it.
            collision.MoveByPlatform(passenger.velocity);

            switch (passenger.passengerSide)
            {
                case PassengerMovement.PassengerSide.Bottom:
                    {
                        // 플랫폼 밑에 아무도 아닐 경우
                        if (passenger.velocity.y == 0)
                        {
                            continue;
                        }

                        // 만약 기어오르고 있는 상태라면
                        if (collision.CollisionInfo.climbingCeil)
                        {
                            if (directionY >= 0) continue;

                            // While hanging from the ceiling and the platform is descending, a
                            // downward ray from the passenger's leading bottom corner that finds
                            // something below fires OnStuck.
                            if (Physics2D.RaycastNonAlloc(collision.CollisionInfo.faceDir == 1
                                        ? collision.RayOrigins.bottomLeft
                                        : collision.RayOrigins.bottomRight, Vector2.down, hitBuffer,
                                    collision.CollisionInfo.moveAmount.y,
                                    IgnorePlatform) > 0)
                            {
                                collision.OnStuck?.Invoke();
                            }

                            continue;
                        }

                        if (!collision.CollisionInfo.below) continue;

                        // 플랫폼에 올라타 있는 경우
                        if (collision.CollisionInfo.groundLayer == GetLayer.Platform)
                        {
                            // Standing on another platform layer lets the player drop through it
                            // instead of being crushed.
                            if (collision is PlayerCollision2D playerCollision2D)
                            {
                                playerCollision2D.PlatformDown();
                            }

                            continue;
                        }

                        // 하강 플랫폼 일때
                        if (directionY < 0)
                        {
                            // A grounded passenger under a descending platform is crushed.
                            collision.OnStuck?.Invoke();
                        }
                    }
                    break;
                case PassengerMovement.PassengerSide.Top:
                    if (passenger.velocity.y == 0)
                    {
                        continue;
                    }

                    if (!collision.CollisionInfo.above) continue;

                    // A riding passenger with something overhead is crushed unless that something
                    // is on the platform layer.
                    if (collision.CollisionInfo.groundLayer == GetLayer.Platform)
                    {
                        if (collision is PlayerCollision2D playerCollision2D)
                        {
                            playerCollision2D.PlatformDown();
                        }
                    }
                    else
                    {
                        collision.OnStuck?.Invoke();
                    }

                    break;
                case PassengerMovement.PassengerSide.Left:
                    // A side passenger is crushed only when it touches a wall on the side the
                    // platform pushes it toward.
                    if (!collision.CollisionInfo.left) continue;
                    if (directionX >= 0) continue;
                    collision.OnStuck?.Invoke();
                    break;
                case PassengerMovement.PassengerSide.Right:
                    if (!collision.CollisionInfo.right) continue;
                    if (directionX <= 0) continue;
                    collision.OnStuck?.Invoke();
                    break;
            }
        }
    }

    /// <summary>
    /// Probes the left and right faces first, then the top, then the bottom; the first passenger
    /// found is recorded and the method returns. The player state is always read from the
    /// GameManager's player, whichever collider was found.
    /// </summary>
    private void CalculatePassengerMovement(Vector3 velocity)
    {
        passengerMovement.Clear();

        UpdateRaycastOrigins();

        float x = velocity.x;
        float y = velocity.y;

        // Each ray reaches this frame's movement plus a fixed margin.
        float rayLengthX = Mathf.Abs(velocity.x) + 0.01725f;
        float rayLengthY = Mathf.Abs(velocity.y) + 0.03f;

        // Side boxes are slightly shorter than the platform, and top boxes slightly narrower, so
        // they stop short of its edges.
        Vector2 boxCastSizeX = new Vector2(rayLengthX, Collider2D.bounds.size.y * 0.98f);
        Vector2 boxCastSizeY = new Vector2(Collider2D.bounds.size.x * 0.98f, rayLengthY);

        float directionX = Mathf.Sign(velocity.x);
        float directionY = Mathf.Sign(velocity.y);

        PlayerCollision2D player = Singleton<GameManager>.Instance.PlayerStateMachine.Collision2D;
        var deltaMovement = player.CollisionInfo.moveAmount;

        bool moveBeforeMovePlatform = false;

        // Offset by half the box length so each box sits just outside its face.
        int numLeft = Physics2D.OverlapBoxNonAlloc(
            RayOrigins.centerLeft + Vector2.left * rayLengthX * 0.5f,
            boxCastSizeX, 0,
            colliderBuffer, PassengerMask);
        int numRight = Physics2D.OverlapBoxNonAlloc(
            RayOrigins.centerRight + Vector2.right * rayLengthX * 0.5f,
            boxCastSizeX, 0,
            colliderBuffer, PassengerMask);

        if (numLeft > 0 || numRight > 0)
        {
            // num is the count on the trailing side, the side the platform is moving away from.
            int num = directionX > 0 ? numLeft : numRight;
            var side = (PassengerMovement.PassengerSide)(directionX > 0 ? 0 : 1);

            if (num > 0)
            {
                // A trailing passenger that is grounded and not climbing a wall, or mid corner
                // jump, is not dragged; the list stays empty.
                if (!player.CollisionInfo.climbingWall && player.CollisionInfo.below)
                    return;

                if (player.CollisionType == PlayerCollisionType.UpCornerJump)
                    return;

                for (int i = 0; i < HorizontalRayCount; i++)
                {
                    // Raycast 왼쪽 / 오른쪽
                    Vector2 rayOrigin = (directionX == -1 ? RayOrigins.bottomRight : RayOrigins.bottomLeft) +
                                        Vector2.up * (HorizontalRaySpacing * i);

                    // 플랫폼이 길이 보다 근처에 있으면 실수 할 수 있으니, 이를 방지
                    RaycastHit2D rayCast =
                        Physics2D.Raycast(rayOrigin, Vector2.right * -directionX, rayLengthX, PassengerMask);

                    if (rayCast && rayCast.distance != 0)
                    {
                        // Shrinks the pull by the gap beyond skinWidth. For example, velocity.x
                        // 0.1 with a 0.03 excess gap gives 0.07.
                        x = velocity.x - (rayCast.distance - skinWidth) * directionX;
                        break;
                    }
                }

                // Marks the passenger on the trailing face: Left when moving right, Right when
                // moving left.
                side = (PassengerMovement.PassengerSide)(directionX > 0 ? 1 : 0);
            }
            else
            {
                for (int i = 0; i < HorizontalRayCount; i++)
                {
                    // Raycast 왼쪽 / 오른쪽
                    Vector2 rayOrigin = (directionX == -1 ? RayOrigins.bottomLeft : RayOrigins.bottomRight) +
                                        Vector2.up * (HorizontalRaySpacing * i);

                    RaycastHit2D rayCast =
                        Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLengthX, PassengerMask);

                    if (rayCast)
                    {
                        // A leading passenger is only corrected when it is already within skin
                        // distance. The correction adds the overlap, so at distance 0 it gets
                        // velocity.x + skinWidth.
                        if (rayCast.distance <= skinWidth)
                        {
                            x = velocity.x - (rayCast.distance - skinWidth) * directionX;
                            break;
                        }
                    }
                }
            }

            passengerMovement.Add(
                new PassengerMovement(
                    colliderBuffer[0].transform,
                    new Vector3(x, y),
                    side,
                    moveBeforeMovePlatform
                )
            );

            return;
        }

        if (Physics2D.OverlapBoxNonAlloc(
                RayOrigins.topCenter + Vector2.up * rayLengthY * 0.5f,
                boxCastSizeY, 0,
                colliderBuffer, PassengerMask) > 0)
        {
            // A player walking against the platform's horizontal direction gets no horizontal
            // carry; vertical carry is kept.
            if (deltaMovement.x != 0 && directionX != player.CollisionInfo.faceDir)
                x = 0;

            passengerMovement.Add(
                new PassengerMovement(
                    colliderBuffer[0].transform,
                    new Vector3(x, y),
                    PassengerMovement.PassengerSide.Top,
                    moveBeforeMovePlatform
                )
            );

            return;
        }

        // 아래에 위치할 경우 (중력이 물리법칙으로 대체되기에 별도의 계산을 하지 않음)
        for (int i = 0; i < VerticalRayCount; i++)
        {
            Vector2 rayOrigin = RayOrigins.bottomLeft + Vector2.right * (VerticalRaySpacing * i);

            RaycastHit2D rayCast =
                Physics2D.Raycast(rayOrigin, Vector2.down, rayLengthY, PassengerMask);

            if (rayCast)
            {
                // Example for a descending platform: y = -0.05 with a hit at 0.01 gives -0.05 +
                // 0.01 = -0.04.
                if (rayCast.distance < skinWidth)
                    y = velocity.y - rayCast.distance * directionY;

                passengerMovement.Add(
                    new PassengerMovement(
                        rayCast.transform,
                        new Vector2(x, y),
                        PassengerMovement.PassengerSide.Bottom,
                        moveBeforeMovePlatform
                    )
                );

                return;
            }
        }
    }

    private void SettingWayPoints()
    {
        if (isSettingWayPoints) return;
        isSettingWayPoints = true;

        // Anchored to the current position; later moves of the platform do not shift these.
        globalWaypoints = new Vector3[LocalWaypoints.Length];
        for (int i = 0; i < LocalWaypoints.Length; i++)
        {
            globalWaypoints[i] = LocalWaypoints[i] + transform.position;
        }
    }

    private void ControlLights(bool isOn)
    {
        if (Lights == null || Lights.Count == 0) return;

        foreach (var light in Lights)
        {
            PlatformLightAnimation(light, isOn);
        }
    }

    public void OnTimeScaleChanged(float timeScale)
    {
        // Scales waypoint progress; 0 freezes the platform without stopping it.
        TimeScale = timeScale;
    }

    public Dictionary<string, object> SaveData()
    {
        // Returns null unless an arrival happened since the last save; a save then clears the
        // flag.
        if (IsDataChanged)
        {
            IsDataChanged = false;
            Dictionary<string, object> pair = new()
            {
                { SaveKey("WayPoints"), fromWaypointIndex },
                { SaveKey("Reversed"), isReversed }
            };
            return pair;
        }

        return null;
    }

    // 오브젝트가 활성화된 시점에 자동으로 호출됨
    public void LoadData(Dictionary<string, object> data)
    {
        // Restoring snaps to the saved waypoint in the saved direction; progress between waypoints
        // restarts at zero.
        if (data.TryGetValue(SaveKey("WayPoints"), out object value) && value is int index)
        {
            // Does nothing if Awake already built the waypoints.
            SettingWayPoints();
            // Reverses only when the saved direction differs, so the saved index refers to the
            // same ordering it had when saved.
            if (data.TryGetValue(SaveKey("Reversed"), out object reversed) && reversed is bool wasReversed && wasReversed != isReversed)
            {
                Array.Reverse(globalWaypoints);
                isReversed = wasReversed;
            }

            fromWaypointIndex = index;
            // Places the platform on the saved waypoint.
            transform.position = globalWaypoints[fromWaypointIndex];
        }
        else
        {
            // Without saved data the index restarts at 0; the position and direction are left
            // unchanged.
            fromWaypointIndex = 0;
        }
    }

    public string SaveKey(string key)
    {
        // Keys take the form "ID_key", so two platforms sharing an ID read and write the same
        // entries.
        return $"{ID}_{key}";
    }

    private void OnDisable()
    {
        // Gives back the borrowed sound when the platform is disabled.
        Singleton<FmodSfxPool>.Instance.Return(movingPlatformSound);
    }
}
