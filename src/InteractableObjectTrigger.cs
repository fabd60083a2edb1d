/*
 * An interaction trigger with two modes, chosen by triggerType. When the player enters, it
 * registers itself as the player's InAreaTrigger, shows the prompt UI and fades in the outline on
 * every sprite in objects; leaving reverses this. In GetReward mode, interacting makes the player
 * play a reward animation while the first object is pulled to the player's reward target, after
 * which the reward is added and saved. In MoveElevator mode, the door closes and the elevator
 * observers are notified only after the close animation ends. The door reopens when a platform
 * reports its destination.
 */
using UnityEngine;
using FMODUnity;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System.Collections;
using UnityEngine.Events;
using Animation = VelvaBex.Object.Animation;

public class InteractableObjectTrigger : Trigger
{
    [FoldoutGroup("빌트인")]
    [SerializeField] private InteractiveInGameUI interactiveInGameUI;
    [FoldoutGroup("빌트인")]
    [SerializeField] private TriggerType triggerType = TriggerType.GetReward;

    [FoldoutGroup("엘리베이터")]
    [SerializeField] private List<Observer> elevators;
    [FoldoutGroup("엘리베이터")]
    [SerializeField] private List<BoxCollider2D> doorColliders;
    [FoldoutGroup("엘리베이터")]
    [SerializeField] private Collider2D coll;
    [FoldoutGroup("엘리베이터")]
    [SerializeField] private Animator animator;
    [FoldoutGroup("엘리베이터")]
    [SerializeField] private Animator doorAnimator;

    [FoldoutGroup("빌트인")]
    [SerializeField] private float moveDuration = 0.3f;

	[FoldoutGroup("빌트인")]
	[SerializeField] private float alphaTime = 0.2f;
	
	// 아웃라인 쉐이더를 사용중
    [FoldoutGroup("빌트인")]
    public List<SpriteRenderer> objects;
    [FoldoutGroup("빌트인")]
    [SerializeField] private Material defaultMaterial;

    private void Start()
    {
        foreach (SpriteRenderer obj in objects)
        {
            // TryGetComponent on the renderer's own object returns that renderer, so every entry
            // gets defaultMaterial.
            if (obj.TryGetComponent(out SpriteRenderer sr))
            {
                sr.material = defaultMaterial;
            }
        }

        InitObservers();
        foreach (Observer item in elevators)
        {
            if (item is PlatformControllerObserver platformObserver)
            {
                platformObserver.platformController.OnDestinationReached.AddListener(OnDestinationReached);
            }
        }
        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
    }

    private void OnBeforeSceneChanged(SceneRoot arg0)
    {
    }

    /// <summary>
    /// Subscribes observers only in MoveElevator mode, so GetReward mode subscribes none.
    /// </summary>
    private void InitObservers()
    {
        // 각 옵저버에 구독하기
        if (triggerType != TriggerType.MoveElevator)
            return;

        if (elevators == null || elevators.Count == 0)
            return;

        foreach (Observer observer in elevators)
        {
            observer.Subscribe(this);
        }
    }

    /// <summary>
    /// UI상호작용으로 통신한 옵저버들에게 Notify
    /// </summary>
    /// <param name="observerType"></param>
    public override void NotifyObservers(ObserverType observerType)
    {
        if (animator != null)
        {
            animator.SetTrigger(Animation.GetAnimationParameter.Interact);
        }

        // Outside game mode only the animator trigger fires. The prompt, InAreaTrigger and the
        // reward or elevator action are skipped.
        if (!Singleton<GameManager>.Instance.IsGameMode())
            return;

        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;

        // UI 제거
        interactiveInGameUI.SetTrigger(false);

        // Neither branch calls base.NotifyObservers directly. The elevator path forwards it later
        // from DeferredNotify.
        switch (triggerType)
        {
            case TriggerType.GetReward:
                AddReward();
                break;
            case TriggerType.MoveElevator:
                MoveElevator(observerType);
                foreach (var elevator in elevators)
                {
                    EventReference door;
                    Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("Elevator", out door);

                    Singleton<FmodSfxPool>.Instance.Borrow(door, elevator.transform, true).start();
                }
                break;
        }
    }
    
    /// <summary>
    /// 보상 획득
    /// </summary>
    private void AddReward()
    {
        // 콜라이더 끔
        coll.enabled = false;

        // 원 ani 끔
        GetComponent<Animator>().enabled = false;

        EventReference reward;
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("ImugiGet", out reward);

        var inst = Singleton<FmodSfxPool>.Instance.Borrow(reward, transform, true);
        inst.start();

        Singleton<GameManager>.Instance.PlayerStateMachine.ChangeState(PlayerStateType.GetReward);



        StartCoroutine(MoveRoutine());

    }

    private IEnumerator MoveRoutine()
    {
        var first = objects.First();
        var filterObject = first.gameObject.transform;
        var player = Singleton<GameManager>.Instance.PlayerStateMachine;

        float dir = Mathf.Sign(filterObject.position.x - player.transform.position.x);
        if (dir != 0)
            player.Flip(dir);

        // Nothing moves until the player's Animator has actually entered the GetReward state set
        // in AddReward.
        yield return new WaitUntil(() =>
            player.Animator.GetCurrentAnimatorStateInfo(0)
                  .IsName("Animation_Player_GetReward")
        );

        const int frameCount = 10;               // 목표 프레임 수
        int currentFrame = 0;

        // 프레임이 10에 도달할 때까지 반복
        while (currentFrame < frameCount)
        {
            // 현재 상태의 클립/길이/프레임 정보를 가져오기
            var clipInfos = player.Animator.GetCurrentAnimatorClipInfo(0);
            var stateInfo = player.Animator.GetCurrentAnimatorStateInfo(0);

            // AnimatorClipInfo는 AnimationClip 정보를 담고 있음
            AnimationClip clip = clipInfos[0].clip;
            int totalFrames = Mathf.RoundToInt(clip.length * clip.frameRate);

            // normalizedTime * totalFrames = 현재 프레임, 0 ~ 마지막 프레임 범위로 고정
            float t = stateInfo.normalizedTime;           
            // The frame index comes from normalized time. A 1 second clip at 30 fps has 30 frames,
            // and normalizedTime 0.2 gives frame 6, so this frame lerps 60% of the way to the
            // target. The pass that reaches frame 10 lerps with factor 1 and lands on
            // RewardTarget. The clamp caps the index at the last frame, so the clip needs at least
            // 11 frames for the loop to end.
            currentFrame = Mathf.Clamp(Mathf.FloorToInt(t * totalFrames), 0, Mathf.Max(0, totalFrames - 1));

            // 무조건 10프레임에 도달하게끔
            // 현재 프레임을 천천히, 보간해서 타겟에 도달하게끔
            filterObject.position = Vector3.Lerp(filterObject.position, player.RewardTarget.position, currentFrame / (float)frameCount);

            yield return null;
        }

        IsDataChanged = true;

        filterObject.gameObject.SetActive(false);

        // 얻자
        Singleton<GameManager>.Instance.DataManager.OutGameData.AddReward(1);
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();

        // This is saved after the object is hidden and coll is disabled, so both values are stored
        // as false and LoadData restores the collected state.
        Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(new Dictionary<string, object>()
        {
            { SaveKey("IsObjectActive"), objects.First().gameObject.transform.gameObject.activeSelf},
            { SaveKey("IsColliderEnabled"), coll.enabled },
        });
    }


    private void MoveElevator(ObserverType observerType)
    {
        animator.SetTrigger(Animation.GetAnimationParameter.InteractUiOn);
        doorAnimator.SetTrigger(Animation.GetAnimationParameter.Close);

        // Door colliders stay enabled from the close until 0.2 seconds after the door starts
        // opening in DeferredColliderDisable.
        foreach (var col in doorColliders)
        {
            col.enabled = true;
        }

        IsDataChanged = true;
         coll.enabled = false;

        // ToList iterates a copy, so the loop is not disturbed if destroying a shuriken changes
        // the original collection.
        foreach (ShurikenObject shuriken in Singleton<GameManager>.Instance.PlayerStateMachine.ThrowingShurikens.ToList())
        {
            shuriken.TryDestroyShuriken();
        }


        StartCoroutine(DeferredNotify(observerType));
    }

    private IEnumerator DeferredNotify(ObserverType observerType)
    {
        // Waiting a frame lets the Animator pick up the Close trigger first. Otherwise the check
        // below could see the previous state already past normalizedTime 1 and notify at once.
        yield return null; // 1프레임 딜레이

        yield return new WaitUntil(() =>
        {
            var info = doorAnimator.GetCurrentAnimatorStateInfo(0);
            // True once the close clip has played through and no transition is running.
            return !doorAnimator.IsInTransition(0) && info.normalizedTime >= 1.0f;
        });


        base.NotifyObservers(observerType);
    }

    private void OnDestinationReached()
    {
        doorAnimator.SetTrigger(Animation.GetAnimationParameter.Open);

        StartCoroutine(DeferredColliderDisable());
    }

    private IEnumerator DeferredColliderDisable()
    {
        yield return new WaitForSeconds(0.2f);

        foreach (var col in doorColliders)
        {
            col.enabled = false;
        }
    }



    #region 데이터

    public override void LoadData(Dictionary<string, object> data)
    {
        // Unity's overloaded null check catches a destroyed component before any field is touched.
        if (this == null || gameObject == null)
            return;

        if (objects.Count > 0 && objects[0] != null)
        {
            // Missing keys, or values of another type, leave the current state as it is.
            if (data.TryGetValue(SaveKey("IsObjectActive"), out object IsObjectActive) && IsObjectActive is bool)
            {
                objects[0].gameObject.SetActive((bool)IsObjectActive);
            }
            if (data.TryGetValue(SaveKey("IsColliderEnabled"), out object IsColliderEnabled) && IsColliderEnabled is bool)
            {
                coll.enabled = (bool)IsColliderEnabled;
            }
        }
    }
    #endregion

    protected override void OnEnter(Collider2D collider2D)
    { 
        base.OnEnter(collider2D);

        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = this;
        interactiveInGameUI.SetTrigger(true);

        SetOutlineAlpha(1f, alphaTime);
    }
    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);

        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);

        SetOutlineAlpha(0f, alphaTime);
    }
    private void SetOutlineAlpha(float dest, float time)
    {
        foreach (SpriteRenderer sr in objects)
        {
            // Tweens the _OutlineAlpha shader float on each sprite's material from its current
            // value to dest.
            sr.material.DOFloat(dest, "_OutlineAlpha", time);
        }
    }
    public Vector3 GetGuidePosition()
    {
        // First throws if objects is empty.
        return objects.First().transform.position;
    }

    private enum TriggerType
    { 
        GetReward, MoveElevator
    }

}
