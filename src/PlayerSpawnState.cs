/*
 * Revives the player and undoes the death setup. Enter faces the saved direction, re-enables the
 * collider, drops the death audio snapshot, stops stoppable sounds with a fade-out, plays the
 * revival sound and clip, and starts the respawn in the run-time data. Update waits for the clip,
 * then switches to Idle; Exit clears IsDead and unlocks input.
 */
using System.Collections;
using VelvaBex.Player.Animation;
using UnityEngine;

public class PlayerSpawnState : PlayerState
{
    public override void Enter()
    {
        StateMachine.Flip(Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDirectionX);
        StateMachine.Collision2D.Collider2D.enabled = true;
        Singleton<BGMManager>.Instance.DieSnapShot.setParameterByName($"Snapshot_Player_Dead", 0f, false);
        FmodSfxPool.Instance.ReturnStoppableSound(StateMachine.transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        FmodSfxPool.Instance.PlaySound("Revival", StateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        StateMachine.ChangeAnimation(GetAnimationParameter.Spawn, false);
        StateMachine.PlayerRunTimeData.PlayerRespawnStart();
        

        base.Enter();
    }

    public override IEnumerator Update()
    {
        yield return CheckAnimationEnd();
        StateMachine.ChangeState(PlayerStateType.Idle);
    }

    public override void Exit()
    {
        base.Exit();
        StateMachine.Entity.IsDead = false;
        StateMachine.inputController.SetInputable(true);
    }
}
