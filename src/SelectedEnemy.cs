using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Editor-visible snapshot of the selected enemy.
/// </summary>
[Serializable]
public class SelectedEnemy
{
    // 직렬화 가능한 타입만 사용하여 편집기에서 표시
    [SerializeField]
    public Enemy.StateMachine.EnemyStateMachine enemyStateMachine;
    
    /// <summary>
    /// Meant to hold 0 to 1; Range only clamps inspector input.
    /// </summary>
    [SerializeField][Range(0, 1)]
    public float hpRatio;
    
    // C# 이벤트를 사용하기 위한 실제 이벤트 핸들러
    [NonSerialized]
    public UnityAction<DamageInfo> onDamagedAction;
}
