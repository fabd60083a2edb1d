/*
 * Shared helpers for boss behaviour-tree nodes: coroutines that wait on the boss animation, either
 * to its end or to a given frame, and routines that aim the boss's rotating part at an angle.
 * Every aiming routine folds an angle outside -90..90 into the mirrored half, as 180 - angle
 * wrapped to -180..180, and flips the boss to face left. The rotation part therefore only turns
 * within the side the boss faces. PlayerAngle writes the raw world angle into targetAngle, and
 * CheckRotation and RotationImmediately overwrite it with the folded angle.
 */
using System.Collections;
using UnityEngine;

public abstract class BossStateNode : NodeBT
{
    /// <summary>
    /// Shared by PlayerAngle and the rotation routines, so it holds whichever of the raw or the
    /// folded angle was written last.
    /// </summary>
    protected float targetAngle;

    /// <summary>
    /// Cast with as, so this is null when the node's Blackboard is not a BossBlackboard.
    /// </summary>
    public BossBlackboard boss => Blackboard as BossBlackboard;

    protected IEnumerator CheckAnimationEnd()
    {
        while (!boss.CheckAnimationEnd())
        {
            yield return MyWaitForUpdate.Get();
        }
    }

    /// <summary>
    /// Ends as soon as the current frame reaches the given frame, so a frame already passed lets
    /// the coroutine finish without waiting.
    /// </summary>
    protected IEnumerator CheckAttackFrame(int frame)
    {
        while (boss.GetCurrentAnimationFrame() < frame)
        {
            yield return MyWaitForUpdate.Get();
        }
    }

    protected void RotationGFX(bool rotate)
    {
        boss.RotationPart.ActivateRotationHolder(rotate);
    }

    protected float PlayerAngle()
    {
        Vector3 toPlayer = GameManager.Instance.PlayerStateMachine.transform.position - boss.AttackPoint.transform.position;

        // Angle in degrees from the boss attack point to the player, in -180..180, with 0 pointing
        // right.
        targetAngle = Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg;

        return targetAngle;
    }

    protected IEnumerator CheckRotation(float angle)
    {
        float dirX = boss.Collision2D.CollisionInfo.faceDir;
        float currentAngle = boss.RotationPart.RotationAngle;

        float fianlAngle = angle;

        // Folding example: 135 becomes 45 with the boss flipped left, and -135 becomes 315, which
        // wraps to -45.
        if (angle > 90 || angle < -90)
        {
            fianlAngle = 180 - angle;

            if (fianlAngle > 180)
                fianlAngle -= 360;

            if (fianlAngle < -180)
                fianlAngle += 360;

            boss.Flip(-1);
        }
        else
        {
            boss.Flip(1);
        }

        targetAngle = fianlAngle;

        // Stops within 0.05 degrees of the folded target, turning at most RangeLerpAngleSpeed
        // degrees per second each frame.
        while (Mathf.Abs(Mathf.DeltaAngle(currentAngle, targetAngle)) > 0.05f)
        {
            dirX = boss.Collision2D.CollisionInfo.faceDir;

            // Steps from its own angle: the stored rotation is already in the mirrored frame of
            // targetAngle.
            currentAngle = Mathf.MoveTowardsAngle (currentAngle, targetAngle, boss.Profile.RangeLerpAngleSpeed* Time.deltaTime);

            boss.RotationPart.SetRotation(currentAngle, false);

            yield return MyWaitForUpdate.Get();
        }
    }

    protected void RotationImmediately(float angle)
    {
        float fianlAngle = angle;

        if (angle > 90 || angle < -90)
        {
            fianlAngle = 180 - angle;

            if (fianlAngle > 180)
                fianlAngle -= 360;

            if (fianlAngle < -180)
                fianlAngle += 360;

            boss.Flip(-1);
        }
        else
        {
            boss.Flip(1);
        }

        targetAngle = fianlAngle;

        boss.RotationPart.SetRotation(targetAngle, false);
    }

    protected IEnumerator RotationToward(float angle)
    {
        float fianlAngle = angle;

        if (angle > 90 || angle < -90)
        {
            fianlAngle = 180 - angle;

            if (fianlAngle > 180)
                fianlAngle -= 360;

            if (fianlAngle < -180)
                fianlAngle += 360;

            boss.Flip(-1);
        }
        else
        {
            boss.Flip(1);
        }

        // Unlike CheckRotation, this stores nothing in targetAngle and turns a fixed 10 degrees
        // per frame.
        float currentAngle = boss.RotationPart.RotationAngle;

        // The exact equality holds once MoveTowardsAngle is within one step, since it then returns
        // the target itself.
        while (currentAngle != fianlAngle)
        {
            currentAngle = Mathf.MoveTowardsAngle(currentAngle, fianlAngle, 10);

            boss.RotationPart.SetRotation(currentAngle, false);

            yield return MyWaitForUpdate.Get();
        }
    }

    protected void RotationGFXImmediately(float angle)
    {
        float fianlAngle = angle;

        if (angle > 90 || angle < -90)
        {
            fianlAngle = 180 - angle;

            if (fianlAngle > 180)
                fianlAngle -= 360;

            if (fianlAngle < -180)
                fianlAngle += 360;

            boss.Flip(-1);
        }
        else
        {
            boss.Flip(1);
        }

        // Sets the Z angle of the non-rotating holder directly instead of going through
        // SetRotation, and leaves targetAngle unchanged.
        boss.RotationPart.NonRotationHolder.transform.localEulerAngles = new Vector3(0, 0, fianlAngle);
    }

    protected void SetHardWall(bool isHardWall)
    {
        // Turning the hard wall on ends any shuriken attached to the boss with the HardWall
        // disappear type and makes the collider a trigger.
        if (isHardWall)
        {
            ShurikenComponent shurikenComponent = boss.GetEntityComponent<ShurikenComponent>();
            
            shurikenComponent?.ShurikenObject?.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);

            boss.Collision2D.Collider.isTrigger = true;
        }
        else
        {
            boss.Collision2D.Collider.isTrigger = false;
            
            // The layer is set to Enemy only when the hard wall is turned off; the other branch
            // leaves it as it is.
            boss.Collision2D.gameObject.layer = VelvaBex.LayerMask.GetLayer.Enemy;
        }
    }

    /// <summary>
    /// Empty hook that derived nodes may override.
    /// </summary>
    public virtual void ApplyLocalPosition()
    {
    }
}
