/*
 * A boss state that launches the boss on a ballistic arc from StartPosition to EndPosition and
 * fires one pooled projectile at the player at a random moment during the jump. OnStart computes
 * the launch velocity and gravity. OnUpdate waits, shoots, then waits for the ground before the
 * optional reload animation and success.
 */
using System.Collections;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using VelvaBex.RunTime;
using UnityEngine;

public struct PathData
{
    public readonly Vector3 Velocity;

    public readonly float Time;

    public PathData(Vector3 velocity, float time)
    {
        Velocity = velocity;
        Time = time;
    }
}

public class EliteJumpShootState : BossStateNode
{
    [SerializeField]
    [Header("시작 위치")]
    public Vector3 StartPosition;

    [SerializeField]
    [Header("착지 위치")]
    public Vector3 EndPosition;

    [SerializeField]
    [Header("점프 높이")]
    public float JumpHeight;

    [SerializeField]
    [Header("착지 속도")]
    public float GravityScale;

    [SerializeField]
    [Header("장전 애니메이션")]
    private bool ReloadAnimation;

    [SerializeField]
    [ShowIf("Debug")]
    public int Resolution = 100;

    [SerializeField]
    private float speed;

    [SerializeField]
    private float postDelay;

    [SerializeField]
    private string ProjectileName = "Bullet";

    [SerializeField]
    public Vector2 AttackTimeRange;

    private Vector3 direction;

    private float attackTime;

    protected override void OnStart()
    {
        boss.ChangeAnimation(GetAnimationParameter.Idle);
        // StartPosition is used as given, not added to the boss start position as in the other
        // states.
        boss.OnTeleport(StartPosition);

        var velocity = EndPosition - StartPosition;
        // The peak is at least as high as the landing point.
        var height = Mathf.Max(JumpHeight, velocity.y);
        var gravity = GravityScale * 9.81f;

        // downTime is the time to climb height at this gravity, and upTime is the time to fall
        // from the peak to the landing height; their sum is the flight time. Example: gravity
        // 9.81, height 4.905 and a level landing give 1 s each.
        var downTime = Mathf.Sqrt(2 * height / gravity);
        var upTime = Mathf.Sqrt(2 * (velocity.y - height) / -gravity);

        var firstVelocity = Vector2.up * Mathf.Sqrt(2 * gravity * height);
        // The horizontal speed covers the x distance over the flight time, and the vertical speed
        // is sqrt(2 g h). In the example, a 10 unit jump gives (5, 9.81).
        var secondVelocity = new Vector2(velocity.x / (downTime + upTime), 0) + (firstVelocity * -Mathf.Sign(-gravity));

        boss.SetVelocity(secondVelocity);
        boss.Gravity = gravity;

        // The shot delay is drawn between AttackTimeRange.x and AttackTimeRange.y on each run.
        this.attackTime = VelvaBex.RunTime.Random.Range(this.AttackTimeRange.x, this.AttackTimeRange.y);
    }

    protected override void OnStop()
    {
        boss.SetVelocity(Vector2.zero);
        boss.Gravity = 0f;
    }

    protected override void OnSuccess()
    {
        boss.Gravity = boss.Profile.Gravity;
        Blackboard.OnPatternSuccess();
    }

    protected override IEnumerator OnUpdate()
    {
        OnLogPosted?.Invoke(new BTLogEntry("점프 공격", BTLogType.Info));

        boss.ChangeAnimation(GetAnimationParameter.Shot);

        yield return new MyWaitForSeconds(this.attackTime);

        // Aimed from the boss's own position at the player's position when the delay ends.
        direction = Singleton<GameManager>.Instance.PlayerStateMachine.transform.position - this.boss.transform.position;

        InstiateArrow();

        yield return CheckAnimationEnd();

        yield return CheckGround();


        if (ReloadAnimation)
        {
            boss.IsPairing = true;
            boss.Change2ReloadAnimation();
            yield return CheckAnimationEnd();
            boss.IsPairing = false;
        }

        this.Success();
    }

    private void InstiateArrow()
    {
        var angle = Mathf.Atan2(this.direction.y, this.direction.x) * Mathf.Rad2Deg;
        var rotation = Quaternion.Euler(0, 0, angle);

        Projectile projectile = Singleton<GameManager>.Instance.ObjectPoolingManager.ProjectilePoolingManager.Pop(this.ProjectileName);
        projectile.transform.position = this.boss.transform.position;
        projectile.transform.rotation = rotation;
        projectile.Shoot(1, this.speed, this.boss);
    }

    private IEnumerator CheckGround()
    {
        // Polls each update until ground lies within 0.06 below, then waits one more update before
        // stopping the boss.
        while (boss.Collision2D.CheckWallandGround(Vector3.down, 0.06f) == false)
        {
            OnLogPosted?.Invoke(new BTLogEntry("대기중", BTLogType.Info));

            yield return MyWaitForUpdate.Get();
        }

        yield return MyWaitForUpdate.Get();
        boss.SetVelocity(Vector2.zero);
    }
}
