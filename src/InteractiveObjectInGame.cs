/*
 * Abstract base for in-game objects whose maximum health comes from the inspector MaxHealth field.
 * While enabled, it listens to WeakPointComponent.OnWeakPointChanged, and subclasses react by
 * overriding the empty OnWeakPointChanged hook.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class InteractiveObjectInGame : ObjectInGameEntity
{
    // ==============================
    // 필드 (Fields)
    // ==============================
    
    #region 변수
    
    [FoldoutGroup("변수", "[편집 관련]")]
    [SerializeField] protected float MaxHealth;
    [FoldoutGroup("약점노출", "[컴포넌트]")]
    [SerializeField] private float TeleportOffsetX = 1f;
    
    protected override float  MaximumHealth => MaxHealth;

    #endregion
    
    protected virtual void OnEnable()
    {
        WeakPointComponent.OnWeakPointChanged.AddListener(OnWeakPointChanged);
    }
    
    /// <summary>
    /// Mirrors OnEnable, so disabled objects get no weak point callbacks.
    /// </summary>
    protected virtual void OnDisable()
    {
        WeakPointComponent.OnWeakPointChanged.RemoveListener(OnWeakPointChanged);
    }
    
    protected virtual void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
    }
    
}
