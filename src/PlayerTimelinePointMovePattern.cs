/*
 * Walks the player along a found path to TargetPoint, a tile grid cell. CheckPattern waits until
 * the player is grounded with no direction-move physics flag set, builds a path from the ground
 * tile underfoot, then steers with horizontal input each frame until the path is done. It re-paths
 * if the arrival point is still too far from the target. It ends with a braking animation while
 * facing FrontDirectionX, then a late change to Idle. Exit zeroes horizontal input and clears the
 * path.
 */
using System.Collections;
using System.Collections.Generic;
using VelvaBex.Player.Animation;
using VelvaBex.SerializableDictionary;
using UnityEngine;

public class PlayerTimelinePointMovePattern : PlayerPattern
{
    public float FrontDirectionX = 1;
    private Collider2D[] collderBuffer = new Collider2D[1];
    public Vector3 TargetPoint { get; set; }
    protected float nextPathDistance = 0.5f;
    private bool isCanChase = false;
             
    private List<Vector3> pathPoints = new();
    private Vector3 startPoint;
    private bool hasPath;

    public override void Exit(PlayerStateMachine stateMachine, PlayerState state)
    {
        base.Exit(stateMachine, state);
        stateMachine.InputDir.Set(0f,stateMachine.InputDir.y);
        stateMachine.PathRoot.Clear();
    }

    public override IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        while (!stateMachine.Collision2D.CollisionInfo.below || 
               stateMachine.CheckPhysicsFlag(PlayerPhysicsFlags.DirectionMove) || stateMachine.CheckPhysicsFlag(PlayerPhysicsFlags.GravityDirectionMove))
        {
            // Climbing is reset on every frame of this wait.
            if (stateMachine.Collision2D.IsClimb())
            {
                stateMachine.Collision2D.ResetClimb();
            }
            yield return MyWaitForUpdate.Get();
        }
        
        // Raycast origins are refreshed so the ground tile is read from the current position.
        stateMachine.Collision2D.UpdateRaycastOrigins();
        Vector2 groundTilePos = stateMachine.Collision2D.GetGrondTilePoint();
        startPoint = groundTilePos;
        // SetPath fills PathRoot, which CapturePathData then converts for drawing.
        stateMachine.SetPath(groundTilePos, TargetPoint);
        
        // Path Gizmo 정보 수집
        CapturePathData(stateMachine);
        yield return base.CheckPattern(stateMachine, state);
        
        // While steps remain, CheckPathRoot returns false along with a direction. On true, the
        // arrival check may set a new path; if PathRoot then has points, the loop continues
        // without waiting a frame, and otherwise it exits.
        while (true)
        {
            if (!stateMachine.CheckPathRoot(out int dirX))
            {
                MoveExcute(stateMachine, dirX);
                stateMachine.ChangeAnimation(GetAnimationParameter.MoveX, true);
                yield return MyWaitForUpdate.Get();
            }
            else
            {
                OnArrivedPathTargetPos(stateMachine, state);
                if (stateMachine.PathRoot.Count > 0) continue;
                break;
            }
        }

        yield return StopMoveAction(stateMachine, state);
    }

    /// <summary>
    /// Re-paths when the horizontal gap between TargetPoint's world x and the ground tile x exceeds
    /// nextPathDistance. With a target x of 10, a ground x of 9.3 gives 0.7 &gt; 0.5 and a new
    /// path, while 9.7 changes nothing.
    /// </summary>
    protected void OnArrivedPathTargetPos(PlayerStateMachine stateMachine, PlayerState state)
    {
        Vector2 groundTilePos = stateMachine.Collision2D.GetGrondTilePoint();
        float currentDistance = Mathf.Abs(Singleton<GameManager>.Instance.PathFindingManager.TileGridCellToWorldPos(TargetPoint).x - groundTilePos.x);
                    
        if (currentDistance > nextPathDistance)
        {
            stateMachine.SetPath(groundTilePos, TargetPoint);
        }
    }

    /// <summary>
    /// Skipped when the Idle animation is already playing; otherwise the braking animation runs to
    /// its end first.
    /// </summary>
    protected IEnumerator StopMoveAction(PlayerStateMachine stateMachine, PlayerState state)
    {
        if (stateMachine.CurrentAnimationHash != GetAnimationParameter.Idle)
        {
            stateMachine.Flip(FrontDirectionX);
            // 목표 지점에 도달했으면 기본 상태로 변경        
            stateMachine.ChangeAnimation(GetAnimationParameter.MoveBraking, true);
            while (!stateMachine.CheckAnimationEnd())
            {
                yield return MyWaitForUpdate.Get();
            }
            stateMachine.ChangeAnimation(GetAnimationParameter.Idle, true);
        }
        stateMachine.LateChangeState(PlayerStateType.Idle, false);
    }
    /// <summary>
    /// Horizontal input follows dirX only while grounded and is zeroed in the air, but the player
    /// is flipped toward dirX in both cases.
    /// </summary>
    protected void MoveExcute(PlayerStateMachine stateMachine, int dirX = 0)
    {
        if (stateMachine.Collision2D.CollisionInfo.below)
        {
            stateMachine.InputDir.Set(dirX, stateMachine.InputDir.y);
        }
        else
        {
            stateMachine.InputDir.Set(0, stateMachine.InputDir.y);
        }
        stateMachine.Flip(dirX);
    }
    
    // 시각화용 코드들
    
    // 시각화용 Path 정보 수집
    private void CapturePathData(PlayerStateMachine stateMachine)
    {
        // PathRoot cells are converted to world positions in pathPoints, and hasPath records
        // whether any existed.
        pathPoints.Clear();
        if (stateMachine.PathRoot != null && stateMachine.PathRoot.Count > 0)
        {
            Vector3[] pathArray = stateMachine.PathRoot.ToArray();
            PathFindingManager pathManager = Singleton<GameManager>.Instance.PathFindingManager;
            
            foreach (Vector3 cellPos in pathArray)
            {
                Vector3 worldPos = pathManager.TileGridCellToWorldPos(cellPos);
                pathPoints.Add(worldPos);
            }
            hasPath = true;
        }
        else
        {
            hasPath = false;
        }
    }
    public void DrawGizmos(PlayerStateMachine stateMachine)
    {
    }
}
