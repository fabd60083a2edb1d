/*
 * Runs the player's slowed multi-throw. On entry it slows time and animation, adds stamina, moves
 * the camera to a profile-set distance and damping, and fades in a slow-time volume and a
 * grayscale effect. While stamina covers the per-throw cost and SkipThrow is unset, each buffered
 * input throws one shuriken through ThrowPattern and pays that cost. Once the last thrown shuriken
 * has hit, ShurikenDashPattern runs once per entry in ThrowingShurikens, with shrinking waits, and
 * the state moves to Climb or Idle. Exit undoes the camera, post-effect and time scale changes.
 */
using System.Collections;
using System.Linq;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class PlayerMultiThrowState : PlayerState
{
    public PlayerThrowPattern ThrowPattern { get; set; } = new PlayerThrowPattern();
    public PlayerShurikenDashPatter ShurikenDashPattern { get; set; } = new PlayerShurikenDashPatter();
    private (float,float) initialDamping = (0,0);
    /// <summary>
    /// Enter changes these camera settings and Exit restores them from the values saved in Enter.
    /// </summary>
    CinemachineFramingTransposer transposer = Singleton<CameraShakeManager>.Instance.VirtualCamera;
    private float inputBuffer;
    private float initialDistance;
    private Tween weightTween;
    private Tween grayscaleTween;
    public bool SkipThrow { get; set; }
    
    public override void Enter()
    {
        base.Enter();
        
        // Saved before being overwritten so Exit can put them back; the soft zone stays unlimited
        // while the state lasts.
        initialDamping = (transposer.m_XDamping, transposer.m_YDamping);
        transposer.m_XDamping = transposer.m_YDamping = StateMachine.combatProfile.MultipleThrowShurikenDamping;
        transposer.m_UnlimitedSoftZone = true;
        initialDistance = transposer.m_CameraDistance;
        transposer.m_CameraDistance = StateMachine.combatProfile.MultipleThrowShurikenCameraDis;
        SkipThrow = false;
        Singleton<GameManager>.Instance.TimeManager.SetTimeScale(Profile.MutipleThrowTimeScale);
        StateMachine.Animator.speed = Profile.MutipleThrowAnimationSpeed;
        // Update throws while stamina is at least MutipleThrowDecreaseAmount. For example, 100
        // stamina and a cost of 25 allow four throws: 75, 50, 25, then 0 stops the loop.
        StateMachine.PlayerRunTimeData.AddStamina(Profile.MaxStamina);
        var volume = Singleton<VolumeManager>.Instance;
        // The weight starts at 0 and tweens to 1 over one second, and the grayscale _Amount tweens
        // to 1 over the same second.
        volume.SlowTimeVolume.weight = 0f;

        weightTween = DOTween.To(()=>Singleton<VolumeManager>.Instance.SlowTimeVolume.weight, x=>{
            Singleton<VolumeManager>.Instance.SlowTimeVolume.weight = x;
        }, 1f, 1f);
        grayscaleTween = volume.grayscaleMaterial.DOFloat(1, "_Amount", 1f);
    }

    public override IEnumerator Update()
    {

        // Ends when stamina can't pay for another throw or when SkipThrow is set from outside.
        while (StateMachine.PlayerRunTimeData.Stamina >= Profile.MutipleThrowDecreaseAmount && !SkipThrow)
        {
            // HandleInput pushes inputBuffer a few frames into the future, so an input still
            // counts when this check comes slightly later. Resetting it to 0 makes one input give
            // exactly one throw.
            if (inputBuffer > Time.time)
            {
                ThrowPattern.Enter(StateMachine, this);
                inputBuffer = 0;
                StateMachine.PlayerRunTimeData.AddStamina(-Profile.MutipleThrowDecreaseAmount);
            }
            
            yield return MyWaitForUpdate.Get();
        }
        

        yield return StateMachine.WaitWhile(() =>
            {
                // No wait if no shuriken was thrown, e.g. when SkipThrow is set before the
                // first throw.
                return StateMachine.ThrowingShurikens.Count > 0 &&
                       !StateMachine.ThrowingShurikens.Last().IsHit;
            });
        
        // One dash runs per shuriken counted here, and the waits shrink from max toward min. With
        // 4 shurikens, t runs 1, 0.75, 0.5, 0.25, so min 0.1 and max 0.5 give waits of 0.5, 0.4,
        // 0.3 and 0.2.
        int totalIndex = StateMachine.ThrowingShurikens.Count;
        int index = totalIndex;
       
        while (index>0)
        {
            float waitTime = Mathf.Lerp(Profile.MutipleThrowMinWaitTime, Profile.MutipleThrowMaxWaitTime, (float)index/totalIndex);
            ShurikenDashPattern.Enter(StateMachine, this);
            index -=1;
            yield return new MyWaitForSeconds(waitTime);
        }
        // After the dashes, wall or ceiling contact leads to Climb with OnClimbThrow set; anything
        // else leads to Idle.
        if (StateMachine.Collision2D.CollisionInfo.climbingCeil || 
            StateMachine.Collision2D.CollisionInfo.climbingWall)
        {
            StateMachine.OnClimbThrow = true;
            StateMachine.ChangeState(PlayerStateType.Climb);
            yield break;
        }
        StateMachine.ChangeState(PlayerStateType.Idle);
    }

    /// <summary>
    /// Each input stamps the buffer with the current time plus five frames of delta time, which
    /// Update compares against Time.time.
    /// </summary>
    public override void HandleInput()
    {
        base.HandleInput();
        // 입력시간 체크
        inputBuffer = Time.time + Time.deltaTime * 5;
    }

    public override void Exit()
    {
        base.Exit();
        // Post effects are snapped off without tweening; a still running fade-in tween is
        // killed first.
        weightTween?.Kill();
        grayscaleTween?.Kill();
        Singleton<VolumeManager>.Instance.SlowTimeVolume.weight = 0f;
        Singleton<VolumeManager>.Instance.grayscaleMaterial.SetFloat("_Amount",0);
        // Camera damping, soft zone and distance go back to the values Enter saved.
        transposer.m_XDamping = initialDamping.Item1;
        transposer.m_YDamping = initialDamping.Item2;
        transposer.m_UnlimitedSoftZone = false;
        transposer.m_CameraDistance = initialDistance;
        // Time scale goes back to normal on any exit from the state.
        Singleton<GameManager>.Instance.TimeManager.SetTimeScale(1);
    }
}
