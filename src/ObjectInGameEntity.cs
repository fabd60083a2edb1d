using UnityEngine;

/// <summary>
/// A hittable stage object. Its InteractableType says which attacks affect it; the base
/// AcceptHealthChange refuses any other.
/// </summary>
public abstract class ObjectInGameEntity : InGameEntity
{
    [SerializeField] private InteractableType interactableType;
    [SerializeField] private WeakPointComponent weakPointComponent = new WeakPointComponent();

    public InteractableType InteractableType => interactableType;
    public WeakPointComponent WeakPointComponent => weakPointComponent;

    /// <summary>
    /// Set when the object's state differs from the last save.
    /// </summary>
    public bool IsDataChanged { get; set; }

    /// <summary>
    /// 0 unless the object says otherwise: such an object takes hits without ever dying.
    /// </summary>
    protected override float MaximumHealth => 0f;

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        return (interactableType & AffectedBy(damageInfo.AttackType)) != 0;
    }

    private static InteractableType AffectedBy(AttackType attackType)
    {
        switch (attackType)
        {
            case AttackType.CommonAttack:
                return InteractableType.AffectedByAttack;
            case AttackType.StrongAttack:
                return InteractableType.AffectedByStrongAttack;
            case AttackType.Dash:
                return InteractableType.AffectedByDash;
            case AttackType.ShurikenDash:
                return InteractableType.AffectedByShurikenDash;
            case AttackType.ShurikenDashAttack:
                return InteractableType.AffectedByWeakPoint;
            default:
                return InteractableType.None;
        }
    }
}
