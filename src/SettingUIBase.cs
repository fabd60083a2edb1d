using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 설정 UI를 위한 베이스 클래스
/// InputControllableUI를 상속받아 InputManager 통합 시스템을 활용
/// </summary>
public abstract class SettingUIBase : MonoPresenter, IInputControllableUI
{
    [Header("스크롤 설정 (선택사항)")]
    [SerializeField] protected ScrollRect scrollRect;
    [SerializeField] protected float scrollSpeed = 10f;
    
    protected IInputControllable inputControllable;
    private Coroutine scrollCoroutine;

    public IInputControllableUI LinkedUI { get; set; }

    public ScrollRect ScrollRect => scrollRect;

    public abstract void TakeFocus();
    public abstract void ReleaseFocus();
    public abstract bool IsFocused();
    public abstract void HandleNavigate(Vector2 direction);
    public abstract void HandleSubmit();
    public abstract bool HandleCancel();

    /// <summary>
    /// 취소 액션을 직접 트리거합니다
    /// 마우스 호버 시 취소 버튼 등에서 사용됩니다
    /// </summary>
    public void TriggerCancel()
    {
        inputControllable?.OnCancel();
    }
    
    /// <summary>
    /// 지정된 위치로 부드럽게 스크롤
    /// </summary>
    /// <param name="targetNormalizedPosition">0~1 사이의 정규화된 위치</param>
    public void SmoothScrollTo(float targetNormalizedPosition)
    {
        if (scrollRect == null) return;
        
        // Stopping the running scroll first keeps two coroutines from fighting over the scroll
        // position.
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }
        
        scrollCoroutine = StartCoroutine(SmoothScrollCoroutine(targetNormalizedPosition));
    }
    
    private System.Collections.IEnumerator SmoothScrollCoroutine(float targetPos)
    {
        float startPos = scrollRect.verticalNormalizedPosition;
        float elapsedTime = 0f;
        
        // Progress runs from 0 to 1 at scrollSpeed per second: at the default 10 the scroll takes
        // about 0.1 s.
        while (elapsedTime < 1f)
        {
            // Unscaled time keeps the scroll moving while the game is paused with a zero time
            // scale.
            elapsedTime += Time.unscaledDeltaTime * scrollSpeed;
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(startPos, targetPos, elapsedTime);
            yield return null;
        }
        
        // The last step may overshoot 1, so the exact target is set once the loop ends.
        scrollRect.verticalNormalizedPosition = targetPos;
        scrollCoroutine = null;
    }
}
