/*
 * Teleports the player to a thrown shuriken. Enter resets physics, plays the dash clip, picks a
 * sound from the shuriken with the greatest CurrentDistance, shakes the camera and calls
 * ShurikenTeleport. CheckPattern waits for the clip and, when grounded, plays DashToIdle until it
 * ends or input appears. Exit empties the thrown shuriken list.
 */
using System.Collections;
using System.Linq;
using VelvaBex.Player.Animation;

public class PlayerShurikenDashPatter : PlayerPattern
{
    public override void Enter(PlayerStateMachine stateMachine, PlayerState playerState)
    {
        base.Enter(stateMachine, playerState);
        stateMachine.PhysicsReset();
        stateMachine.ChangeAnimation(GetAnimationParameter.ShurikenDash, false);
        ShurikenObject activeShuriken = stateMachine.ThrowingShurikens.OrderByDescending(s => s.CurrentDistance).FirstOrDefault();
        // With no thrown shuriken the sound is skipped but the teleport still runs; a shuriken
        // stuck in an enemy picks the monster variant.
        if(activeShuriken != null)
            FmodSfxPool.Instance.PlaySound(activeShuriken.StuckInGameEntity is EnemyInGameEntity ? "ShurikenDashMonster" : "ShurikenDash" , stateMachine.transform, FmodSfxPool.Instance.SoundProfile.Player);
        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.ShurikenDash);
        stateMachine.ShurikenTeleport();

    }

    public override IEnumerator CheckPattern(PlayerStateMachine stateMachine, PlayerState state)
    {
        yield return state.CheckAnimationEnd();
        if (stateMachine.Collision2D.CollisionInfo.below)
        {
            stateMachine.ChangeAnimation(GetAnimationParameter.DashToIdle, false);
            while(!stateMachine.CheckAnimationEnd() && stateMachine.inputController.InputX == 0f)
            {
                yield return MyWaitForUpdate.Get();
            }
        }
    }

    public override void Exit(PlayerStateMachine stateMachine, PlayerState playerState)
    {
        base.Exit(stateMachine, playerState);
        // Clearing follows base.Exit, so ExitEvent listeners still see the list.
        stateMachine.ThrowingShurikens.Clear();
    }
}
