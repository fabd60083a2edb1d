/*
 * Makes an object the player can interact with while standing in its zone. Entering fades the
 * sprite material's outline in, registers this trigger as the player's InAreaTrigger and shows the
 * in-game prompt, and leaving reverses all three. The interaction itself arrives through
 * NotifyObservers, which informs the observers attached in Start, fires InteractEvent, and clears
 * the prompt. Because OnceLogic is overridden empty, the base class no longer disables the
 * collider on entry. The once rule is applied at interaction time instead.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class InputableTrigger : Trigger
{
    [SerializeField]
    private List<Observer> observers = new List<Observer>();

    [SerializeField]
    private GameObject ownerObject;

    [SerializeField]
    private SpriteRenderer spriteRenderer = new SpriteRenderer();

    [SerializeField]
    private InteractiveInGameUI interactiveInGameUI;
    
    [FoldoutGroup("이벤트 관련")]
    public UnityEvent InteractEvent = new UnityEvent();

    private void Awake()
    {
        // Falls back to the owner object's SpriteRenderer when none is assigned in the inspector.
        if (spriteRenderer == null)
        {
            spriteRenderer = ownerObject.GetComponent<SpriteRenderer>();
        }
    }

    private void Start()
    {
        foreach (Observer observer in observers)
        {
            // 해당 Subject에 옵저버를 등록 가능
            Attach(observer);
        }
    }

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        //++ 아웃라인 : shader 적용 object에 아웃라인 표시
        //++ prompt, observer 형식에서 바로 실행되도록 형식 변경
        SetOutlineAlpha(spriteRenderer.material, 1f, 0.2f);

        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = this;
        interactiveInGameUI.SetTrigger(true);
    }
    
    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);
        //++ spriteRenderer 아웃라인 지움
        //++ prompt, 입력 끌 때 바로 끄도록 형식 변경
        SetOutlineAlpha(spriteRenderer.material, 0f, 0.2f);
        
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);
    }

    public override void NotifyObservers(ObserverType observerType)
    {
        base.NotifyObservers(observerType);
        
        // 추가로 옵저버 패턴이 아닌 가능하게 이벤트도 할당
        InteractEvent?.Invoke();

        // With once set, the first interaction disables the box collider, marks the trigger
        // inactive and saves right away, so the object stays unusable after a reload.
        if (once)
        {
            BoxCollider2D col;
            TryGetComponent(out col);
            col.enabled = false;
            isActive = false;
            IsDataChanged = true;
            // SaveData returns an entry here only because IsDataChanged was set on the line above.
            Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(SaveData());
        }

        // This is cleared after every interaction, because a disabled collider would never raise
        // OnExit to hide the prompt.
        Singleton<GameManager>.Instance.PlayerStateMachine.InAreaTrigger = null;
        interactiveInGameUI.SetTrigger(false);
    }

    protected override void OnceLogic()
    {
    }
    
    private void SetOutlineAlpha(Material mat,float dest, float time)
    {
        // DOTween animates the "_OutlineAlpha" shader float from its current value to dest. For
        // example, entry moves it to 1 over 0.2 seconds.
        mat.DOFloat(dest, "_OutlineAlpha", time);
    }

    public Vector3 GetGuidePosition()
    {
        return ownerObject.transform.position;
    }
}
