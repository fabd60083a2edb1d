/*
 * Provides the base trigger zone on a required BoxCollider2D. Unity's enter and exit callbacks
 * pass only colliders whose layer is in triggerLayer. After the next fixed step on enable, an
 * overlap query also reports colliders that were already inside. OnEnter skips scene loads, runs
 * OnceLogic, then routes player colliders to OnPlayerEnter and all others straight to enterEvent.
 * Through IDataPersistence, the isActive flag is saved under keys prefixed with ID, and a
 * dictionary is returned only when IsDataChanged is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D))]
public class Trigger : MonoSubject, IDataPersistence
{
    [FoldoutGroup("설정")]
    public bool IsFirstActivated = true;
    
    [FoldoutGroup("설정")]
    [SerializeField]
    protected LayerMask triggerLayer;
    
    [FoldoutGroup("설정")]
    [SerializeField]
    protected bool once = false;

    [FoldoutGroup("이벤트 관련")]
    public UnityEvent enterEvent;

    [FoldoutGroup("이벤트 관련")]
    public UnityEvent exitEvent;

    [FoldoutGroup("이벤트 관련")]
    public UnityEvent<bool> loadEvent;
    
    /// <summary>
    /// Assigned in OnEnable. LoadData fetches it itself when it is still unset.
    /// </summary>
    protected BoxCollider2D boxCollider2D;
    
    [SerializeField]
    private string id;

    public bool IsDataChanged { get; set; } = false;

    private void OnEnable()
    {
        boxCollider2D = GetComponent<BoxCollider2D>();
        StartCoroutine(CheckInitialOverlap()); // 프레임 지연 실행
    }

    // 정적 리스트로 GC에서 List 생성 방지 => 중첩 가능성 낮은 코루틴이기에 로직 처리
    private static readonly List<Collider2D> _sharedOverlapBuffer = new List<Collider2D>(16);
    private static readonly WaitForFixedUpdate _waitForFixedUpdate = new WaitForFixedUpdate(); // 캐싱


    private IEnumerator CheckInitialOverlap()
    {
        // The overlap is queried only after the next fixed step. A trigger disabled during that
        // wait does nothing.
        yield return _waitForFixedUpdate; // 프레임당 한 번만 캐싱된 명령어 실행

        // 코루틴 도중에 비활성화됐거나 해당 트리거 비활성화면 로직 수행 X - 예를 들어 트리거 자리에서 순간이동으로 이동하면 바로 실행되는 상황 방지
        if (!enabled || !boxCollider2D.enabled)
            yield break;

        ContactFilter2D filter = default;
        filter.SetLayerMask(triggerLayer);
        // useTriggers lets trigger colliders in the mask count too, and SetLayerMask restricts
        // results to triggerLayer.
        filter.useTriggers = true;

        // The buffer is static and shared by every Trigger instance, so it is cleared before each
        // query.
        _sharedOverlapBuffer.Clear();
        int count = boxCollider2D.OverlapCollider(filter, _sharedOverlapBuffer);
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                // There is no layer re-check here because the filter already limited results to
                // triggerLayer.
                OnEnter(_sharedOverlapBuffer[i]);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // This tests the collider's layer bit. For layer 8, 1 << 8 is 256, and the collider passes
        // only if triggerLayer has that bit set.
        if ((triggerLayer & 1 << collision.gameObject.layer) != 0)
        {
            OnEnter(collision);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if ((triggerLayer & 1 << other.gameObject.layer) != 0)
        {
            OnExit(other);
        }
    }

    /// <summary>
    /// Re-enables the collider and saves. Without a cached collider, only the save call runs, and
    /// SaveData then returns null unless the data had already changed.
    /// </summary>
    public virtual void ActivateTrigger()
    {
        if (boxCollider2D != null)
        {
            boxCollider2D.enabled = true;
            isActive = true;
            IsDataChanged = true;
        }
        
        Singleton<GameManager>.Instance.DataManager.SaveInGameDataPartial(SaveData());
    } // 버프 트리거에서 이용하는 함수 

    // 해당 Trigger에 들어오면 실행하는 로직
    protected virtual void OnEnter(Collider2D collider2D)
    {
        // 씬 로딩 중에는 트리거 무시
        if (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            return;
        }

        // OnceLogic runs for every accepted collider, player or not, before routing.
        OnceLogic();
        
        if (collider2D.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            OnPlayerEnter(Singleton<GameManager>.Instance.PlayerStateMachine);
            // For players, enterEvent fires only through OnPlayerEnter, so an override that skips
            // base.OnPlayerEnter suppresses it.
            return;  
        }
        
        enterEvent?.Invoke();
    }

    /// <summary>
    /// This only disables the trigger and marks the data as changed. The state is written whenever
    /// SaveData is next called.
    /// </summary>
    protected virtual void OnceLogic()
    {
        if (once)
        {
            BoxCollider2D col;
            // RequireComponent guarantees a BoxCollider2D to find here.
            TryGetComponent(out col);
            col.enabled = false;
            isActive = false;
            IsDataChanged = true;
        }
    }

    protected virtual void OnPlayerEnter(PlayerStateMachine player)
    {
        enterEvent?.Invoke();
    }
    
    // 해당 Trigger에서 나가게 되면 실행하는 로직
    protected virtual void OnExit(Collider2D collider2D)
    {
        // 씬 로딩 중에는 트리거 무시
        if (Singleton<GameManager>.Instance.SceneTranslationManager.IsLoadingScene)
        {
            return;
        }

        exitEvent?.Invoke();
    }

    public void InteractiveShuriken(Collider2D collider)
    {
        // Lets outside code raise an entry directly, without the triggerLayer test.
        OnEnter(collider);
    }

    public bool IsLoaded { get; set; } = true;

    public string ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    protected bool isActive = true;
    
    public virtual void LoadData(Dictionary<string, object> data)
    {
        if (boxCollider2D == null)
        {
            boxCollider2D = GetComponent<BoxCollider2D>();
        }

        // Without a stored bool, the collider's current enabled state is kept as isActive.
        if (data.TryGetValue(SaveKey("isActive"), out var isActiveObj) && isActiveObj is bool isActiveValue)
        {
            isActive = isActiveValue;
        }
        else
        {
            // 초기 세팅을 그대로 가져옴
            isActive = boxCollider2D.enabled;
        }

        // The collider follows the loaded flag, and loadEvent receives the same value.
        boxCollider2D.enabled = isActive;
        loadEvent.Invoke(isActive);
    }

    public virtual Dictionary<string, object> SaveData()
    {
        if (!IsDataChanged)
        {
            return null;
        }

        // The flag is cleared on read, so the same change is returned only once.
        IsDataChanged = false;
        Dictionary<string, object> data = new();
        data.Add(SaveKey("isActive"), isActive);

        return data;
    }

    // Trigger는 재사용성이 높기 때문에 이 key로 통일 시켜줌
    protected string SaveKey(string key)
    {
        // Keys are ID, an underscore and the name. For ID "A3", SaveKey("isActive") gives
        // "A3_isActive".
        return ID + "_" + key;
    }
}
