using System;
using UnityEngine;

/// <summary>
/// An entity that fights: the player and the enemies. Adds buffs, the weak point that shurikens
/// build up, and selection as the player's aim target.
/// </summary>
public abstract class CharacterInGameEntity : InGameEntity
{
    [SerializeField] private BuffComponent buffComponent = new BuffComponent();
    [SerializeField] private EnemyWeakPointComponent enemyWeakPointComponent = new EnemyWeakPointComponent();

    public BuffComponent BuffComponent => buffComponent;
    public BuffInfo BuffInfo => buffComponent.BuffInfo;
    public BuffInfo PreviousBuffInfo => buffComponent.PreviousBuffInfo;

    public EnemyWeakPointComponent EnemyWeakPointComponent => enemyWeakPointComponent;

    /// <summary>
    /// Shuriken stacks on this character, 0 to 3.
    /// </summary>
    public int WeakPoint => enemyWeakPointComponent.WeakPoint;

    /// <summary>
    /// Raised with true when the player's aim picks this character and false when it leaves.
    /// </summary>
    public event Action<bool> OnSelected;

    public bool Selected
    {
        set => OnSelected?.Invoke(value);
    }

    protected virtual void Awake()
    {
        buffComponent.Init(this);
    }

    /// <summary>
    /// The character's collision body of type T, on its own object or below it.
    /// </summary>
    public T GetCollision<T>() where T : RaycastCollision2D
    {
        T collision = GetComponent<T>();
        if (collision == null)
        {
            collision = GetComponentInChildren<T>(true);
        }

        return collision;
    }
}
