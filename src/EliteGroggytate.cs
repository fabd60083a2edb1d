/*
 * A stun state. Gravity is restored from the profile and IsPairing stays true until the state
 * stops. After the start animation, the boss holds the stun animation for groggyTime seconds and
 * then plays the end animation.
 */
using System.Collections;
using VelvaBex.Elite;
using VelvaBex.Elite.Animation;
using UnityEngine;

public class EliteGroggytate : BossStateNode
{
    [SerializeField]
    [Header("그로기 시간")]
    private float groggyTime;

    protected override void OnStart()
    {
        RotationGFX(false);
        boss.IsPairing = true;
        boss.Gravity = boss.Profile.Gravity;
        SetHardWall(false);
    }

    protected override void OnStop()
    {
        boss.IsPairing = false;
    }

    protected override void OnSuccess()
    {
        // Stamina is reset only on success, not when the state is stopped early.
        boss.ResetStamina();
    }

    protected override IEnumerator OnUpdate()
    {
        boss.ChangeAnimation(GetAnimationParameter.StunStart);
        yield return CheckAnimationEnd();
        Singleton<FmodSfxPool>.Instance.PlaySound("Stun", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);
        boss.PlayBossVoice("StunVoice", this.boss.transform,Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

        boss.ChangeAnimation(GetAnimationParameter.Stun);
        yield return new MyWaitForSeconds(groggyTime);

        Singleton<FmodSfxPool>.Instance.PlaySound("StunEnd", this.boss.transform, Singleton<FmodSfxPool>.Instance.SoundProfile.EliteBoss);

        boss.ChangeAnimation(GetAnimationParameter.StunEnd);
        yield return CheckAnimationEnd();

        Success();
    }
}
