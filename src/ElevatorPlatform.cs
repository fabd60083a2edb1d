/*
 * Ties sound and animation to a moving platform's start and arrival. PlatformStart plays
 * ElevatorSteam on this transform and triggers the start animator after WaitTime.
 * DestinationReached triggers the end animator and releases that sound.
 */
using UnityEngine;

using VelvaBex.RunTime;
public class ElevatorPlatform : PlatformController
{
    [FoldoutGroup("래퍼런스", "[애니메이션 관련]")] 
    [SerializeField] private Animator startAnimator;
    [FoldoutGroup("래퍼런스", "[애니메이션 관련]")] 
    [SerializeField] private Animator endAnimator;

    protected override void PlatformStart()
    {
        base.PlatformStart();
        Singleton<FmodSfxPool>.Instance.PlaySound("ElevatorSteam", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object, true, false);
        if (startAnimator != null)
        {
            CoroutinUtil.Timer(this, WaitTime, ()=>
            {
                startAnimator.SetTrigger("On");
            });
        }
    }

    protected override void DestinationReached()
    {
        base.DestinationReached();
        
        if (endAnimator != null)
        {
            endAnimator.SetTrigger("On");
            // The sound is released with a fade-out only when endAnimator is assigned.
            Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    protected override void PlaySound()
    {
    }
}
