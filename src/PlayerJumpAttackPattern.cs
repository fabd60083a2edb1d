/*
 * Drives a single airborne attack. Enter loads the first jump attack entry, records the facing,
 * turns toward the input and lifts the player by the entry's movement distance. CheckPattern
 * strikes once inside the entry's frame window, then leaves for Throw, Idle or Falling. faceDir
 * links Enter and Exit: Exit compares the final facing with it to flip the player and nudge them
 * slightly backward.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerJumpAttackPattern : PlayerAttackPattern
{
    /// <summary>
    /// Facing from before the Enter flip, read back by Exit.
    /// </summary>
    float faceDir = 1;

    public override void Enter(PlayerStateMachine stateMachine, PlayerState state)
    {
        isAttackedFlag = false;
        excludedAttacks.Clear();

        AttackInfo = stateMachine.combatProfile.AttackProfile.AttackInfo.JumpAttackInfos[0];
        float inputDir = stateMachine.GetDirectionInput();
        faceDir = stateMachine.GetFaceDirection();
        // Air attacks are blocked from here; this pattern does not re-enable them.
        stateMachine.CanAirAttack = false;
        stateMachine.Collision2D.ResetClimb();
        stateMachine.Flip(inputDir);
        stateMachine.Airing(stateMachine.combatProfile.AttackProfile.AttackInfo.JumpAttackInfos[0].AttackMovementInfo.Distance);
        stateMachine.ChangeAnimation(GetAnimationParameter.JumpAttack, false);
        FmodSfxPool.Instance.PlaySound("Attack", stateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        
    }

    public override IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        while (!stateMachine.CheckAnimationEnd())
        {
            // The window is inclusive at both ends, and isAttackedFlag limits it to one hit: with
            // frames 3 to 6, the first update that reads a frame from 3 to 6 attacks, and later
            // updates skip.
            if (!isAttackedFlag && stateMachine.GetCurrentAnimationFrame() >= AttackInfo.AttackCheckInfo.AttackCheckStartFrame &&
                stateMachine.GetCurrentAnimationFrame() <= AttackInfo.AttackCheckInfo.AttackCheckEndFrame)
            {
                Attack(stateMachine, state);
                isAttackedFlag = true;
            }
            yield return MyWaitForUpdate.Get();
        }

        // A buffered throw takes priority over landing or falling.
        if (stateMachine.CheckThrowBuffer())
        {
            stateMachine.LateChangeState(PlayerStateType.Throw, false);
            yield break;
        }

         
        if (stateMachine.Collision2D.CollisionInfo.below)
        {
            stateMachine.ChangeState(PlayerStateType.Idle);
        }
        else
        {
            // One extra update passes before Falling is chosen while airborne.
            yield return MyWaitForUpdate.Get();
            stateMachine.ChangeState(PlayerStateType.Falling);

        }
    }

    public override void Exit(PlayerStateMachine stateMachine, PlayerState state)
    {
        // Only pure left or right input is checked; a mouse direction that differs from it flips
        // the player toward -faceDir.
        if(stateMachine.InputDir == Vector2.left ||stateMachine.InputDir == Vector2.right)
        {
            if(stateMachine.inputController.GetMouseDirection() != stateMachine.InputDir.x)
            {
                stateMachine.Flip(-faceDir);
            }
        }
        if(stateMachine.GetFaceDirection() == faceDir)
        {
            stateMachine.Collision2D.ResetClimb();
            // With faceDir 1 the move is 0.1 units left, made after the climb state is reset.
            stateMachine.Collision2D.Move(-faceDir * 0.1f * Vector3.right);
            stateMachine.Flip(faceDir);
        }
    }

}
