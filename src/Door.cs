/*
 * Toggles a door between open and closed each time it is notified as an observer, and keeps that
 * state across saves. Start and LoadData set the animator to the end of the current state's clip
 * without animating, and set the invisible collider to match. OnNotify flips isOpen, fires onOpen
 * or onClose, flags the data as changed and restarts DoorRoutine. DoorRoutine plays the sound and
 * animation, then waits partway through the clip before it restores the collider layers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

public class Door : Observer, IDataPersistence
{
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField] private bool isOpening;
    
    [FoldoutGroup("래퍼런스", "[편집 관련]")]
    [SerializeField]protected List<Collider2D> doorColliders;
    [FoldoutGroup("래퍼런스", "[편집 관련]")]
    [SerializeField] private Collider2D invisibleCollider;
    [FoldoutGroup("래퍼런스", "[편집 관련]")]
    [SerializeField][Range(0f, 1f)] float colliderTiming = 0.7f;
    [FoldoutGroup("래퍼런스", "[편집 관련]")]
    [SerializeField] Animator animator;
    [FoldoutGroup("래퍼런스", "[편집 관련]")]
    [SerializeField] private string id;
    
    [FoldoutGroup("이벤트", "[이벤트 관련]")]
    public UnityEvent onOpen;
    [FoldoutGroup("이벤트", "[이벤트 관련]")]
    public UnityEvent onClose;
    
    private bool isOpen;
    
    public bool IsDataChanged { get; set; }
    public override int ObserverMask => (int)ObserverType.Default;
    public string ID { get => id; set => id = value; }
    /// <summary>
    /// When set, this shuriken is destroyed as soon as the door starts moving in either direction.
    /// </summary>
    public ShurikenObject Shuriken { get; set; }
    
    public void Notify()
    {
        OnNotify();
    }

    protected void Start()
    {
        isOpen = isOpening;
        doorColliders.ForEach(c => c.gameObject.layer = VelvaBex.LayerMask.GetLayer.Wall);
        gameObject.layer = VelvaBex.LayerMask.GetLayer.Wall;
        // Any running DoorRoutine is stopped before the state is set, so it cannot later change
        // layers or the collider.
        StopAllCoroutines();
        SetInitState();
    }

    protected override void OnNotify()
    {
        base.OnNotify();
        if (isOpen)
        {
            isOpen = false;
            // Closing blocks at once; opening lifts the block only after DoorRoutine reaches
            // colliderTiming.
            invisibleCollider.enabled = true;
            onClose?.Invoke();
        }
        else
        {
            isOpen = true;
            // Shurikens attached as children of the invisible collider are destroyed before it
            // opens.
            for (int i = 0; i < invisibleCollider.transform.childCount; i++)
            {
                if (invisibleCollider.transform.GetChild(i).TryGetComponent<ShurikenObject>(out var shuriken))
                {
                    shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
                }
            }
            onOpen?.Invoke();
        }
        IsDataChanged = true;
        
        // Restarting instead of stacking means a second notify during movement waits for the new
        // direction's clip, with no second routine also changing layers.
        StopAllCoroutines();
        StartCoroutine(DoorRoutine());
    }
    
    private IEnumerator DoorRoutine()
    {
        // While moving, the door colliders sit on the HardWall layer; the last step puts them back
        // on Wall.
        doorColliders.ForEach(c => c.gameObject.layer = VelvaBex.LayerMask.GetLayer.HardWall);
        if (Shuriken)
        {
            Shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
        }
        
        var soundString = isOpen ? "DoorGearOpen" : "DoorGearClose";
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue(soundString, out EventReference sound);
        Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
        
        var animationParam = isOpen ? VelvaBex.Object.Animation.GetAnimationParameter.Open : VelvaBex.Object.Animation.GetAnimationParameter.Close;
        animator.SetTrigger(animationParam);
        
        // Waits for the state of the direction the door moves in.
        yield return new WaitUntil(() => !animator.IsInTransition(0) && animator.GetCurrentAnimatorStateInfo(0).IsName(isOpen ? "Animation_DoorMachineOpen" : "Animation_DoorMachineClose"));
        yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= colliderTiming);
        
        if (isOpen)
            invisibleCollider.enabled = false;
        
        doorColliders.ForEach(c => c.gameObject.layer = VelvaBex.LayerMask.GetLayer.Wall);
    }

    private void SetInitState(){
        var animationParam = isOpen ? "Animation_DoorMachineOpen" : "Animation_DoorMachineClose";
        // Normalized time 1 jumps to the end of the clip, so the door appears already fully open
        // or closed.
        animator.Play(animationParam, 0, 1);
        invisibleCollider.enabled = !isOpen;
    }


    public void LoadData(Dictionary<string, object> data)
    {
        // A missing key or a non-bool value falls back to isOpening; either way SetInitState then
        // applies the state.
        if (data.TryGetValue(SaveKey("isOpen"), out var isOpenObj) && isOpenObj is bool)
        {
            this.isOpen = (bool)isOpenObj;
        }
        else
        {
            this.isOpen = isOpening;
        }
        SetInitState();
        
    }

    public Dictionary<string, object> SaveData()
    {
        // Returns data only after a toggle and clears the flag, so later saves return null until
        // the next change.
        if (IsDataChanged)
        {
            IsDataChanged = false;
            var result = new Dictionary<string, object>();
            result.Add(SaveKey("isOpen"), isOpen);
            return result;
        }

        return null;
    }
    
    /// <summary>
    /// An ID of "A" gives the key "A_isOpen".
    /// </summary>
    protected string SaveKey(string key) { return ID + "_" + key; }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
