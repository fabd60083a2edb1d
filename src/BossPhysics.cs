/*
 * A component that requires a RaycastCollision2D, exposes it, and holds public velocity, gravity,
 * movement speed and attack state for a boss. OnTeleport does nothing.
 */
using System;
using FMODUnity;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

[RequireComponent(typeof(RaycastCollision2D))]
public class BossPhysics : MonoBehaviour
{
    [SerializeField] private RaycastCollision2D customCollision2D;

    [HideInInspector]
    public Vector3 Velocity;

    private Vector3 dashStartPos;
    private Vector3 dashTargetPos;
    private AnimationCurve dashMoveCurve;

    private float dashingTime;
    private float dashTime;

    private bool isGround;
    private bool isKnockBack;
    private bool isCanceledCurveMovement;
    /// <summary>
    /// Defaults to -20, a negative value, unlike BossBlackboard, which subtracts a positive
    /// gravity.
    /// </summary>
    public float Gravity { get; set; } = -20;

    public float MovementSpeed { get; set; }
    public bool isAttack {get;set;}

    public bool IsCurveMovement { get; private set; }

    public RaycastCollision2D Collision2D => customCollision2D;

    /// <summary>
    /// Always returns zero.
    /// </summary>
    public float FaceDirection => 0;

    private Collider2D[] overlapBuffer = new Collider2D[1];

    public void OnTeleport(Vector3 targetPosition)
    {
    }
}
