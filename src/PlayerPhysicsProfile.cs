/*
 * Asset of player movement tuning, created from the Player/PlayerPhysicsProfile menu; the dash
 * reads dashFrame, dashDistance and dashPhysicsCurve from it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerPhysicsProfile", menuName = "Player/PlayerPhysicsProfile", order = 0)]
public class PlayerPhysicsProfile : ScriptableObject
{
    public float maxJumpHeight = 4f;
    public float minJumpHeight = 1f;
    public float airJumpScale = 0.75f;
    public float timeToJumpApex = .4f;
    public float decreaseJumpHoldingScale = 0.8f;

    public float airingGravityScale = .2f;
    public float moveSpeed = 6;
    public float MaxFallSpeed = -20;

    public float accelerationTimeAirborne = .2f;
    public float accelerationTimeGrounded = .1f;

    public int CoyoteTimeFrame = 6;

    public float WallClimbJumpTime;
    public Vector2 WallClimbJump;
    /// <summary>
    /// Passed to SetCurveMovement with the start point, end point and dashTime to shape the dash
    /// path.
    /// </summary>
    public AnimationCurve dashPhysicsCurve;
    public float EnemyDrag = 2f;
    public AnimationCurve accelerationCurve = new AnimationCurve();
    public AnimationCurve deAccelerationCurve = new AnimationCurve();

    public float maxWallSlidingSpeed = 3f;
    public float WallHoldingTime = 1f;
    public float WallUpSpeed = 5f;
    public float WallDownSpeed = 5f;
    public Vector2 WallClimbUpJump = new Vector2(10f, 30f);

    /// <summary>
    /// Counted in physics steps: 6 steps of Unity's default 0.02 s give a 0.12 s dash.
    /// </summary>
    public int dashFrame = 6;
    /// <summary>
    /// Units along x from the collider centre to the dash end point.
    /// </summary>
    public float dashDistance = 5f;
    public float ShurikenBalloonUpSpeed = 35f;
    public float ShurikenBalloonGravity;


}
