/*
 * Handles death. Enter resets the time scale, plays the death clip, locks input, turns off the
 * collider and chromatic aberration, counts and saves the death, raises the death audio snapshot
 * and fades out every thrown shuriken. Update waits for the clip to finish and then restarts the
 * game through GameManager.
 */
using System.Collections;
using System.Linq;
using VelvaBex.Player.Animation;
using UnityEngine.Rendering.Universal;

public class PlayerDeadState : PlayerState
{
    public override void Enter()
    {
        base.Enter();
        // The time scale returns to 1, so the death animation plays at normal speed.
        Singleton<GameManager>.Instance.TimeManager.SetTimeScale(1);
        StateMachine.ChangeAnimation(GetAnimationParameter.Dead, false);
        StateMachine.inputController.SetInputable(false);
        StateMachine.Collision2D.ResetClimb();
        StateMachine.Collision2D.Collider2D.enabled = false;
        Singleton<GameManager>.Instance.GlobalVolume.profile.TryGet(out ChromaticAberration chromaticAberration);
        chromaticAberration.intensity.Override(0f);
        Singleton<GameManager>.Instance.DataManager.OutGameData.PlayerDeadCount++;
        // The count is saved right away, before the restart in Update.
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
        Singleton<BGMManager>.Instance.DieSnapShot.setParameterByName($"Snapshot_Player_Dead", 1f, false);
		// Every thrown shuriken is faded out here, from the last, as each leaves the list.
		for (int i = StateMachine.ThrowingShurikens.Count - 1; i >= 0; i--)
        {
            StateMachine.ThrowingShurikens[i].TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.FadeOut);
        }
    }
    public override IEnumerator Update()
    {
        yield return CheckAnimationEnd();
        Singleton<GameManager>.Instance.ReStartGame();
    }
}
