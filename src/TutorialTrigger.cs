/*
 * Reports trigger entry as a tutorial event: after base handling, a HitTarget condition publishes
 * a ShurikenHit HitEvent naming this trigger's own ID and weak point 0, while other conditions add
 * nothing.
 */
using VelvaBex.RunTime;
using UnityEngine;

public class TutorialTrigger : Trigger
{
    [SerializeField] private ConditionType conditionType;
    
    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        switch (conditionType)
        {
            case ConditionType.HitTarget:
                GameManager.Instance.EventBusManager
                .Publish(new HitEvent()
                {
                    TargetID = this.ID,
                    AttackType = AttackType.ShurikenHit,
                    WeakPointIndex = 0
                });
                break;
        }
    }
}
