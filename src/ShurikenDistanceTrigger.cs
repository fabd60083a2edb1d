/*
 * Sets the player's extra shuriken distance to additiveDistance on entry and to 0 on exit. The
 * value is assigned, not added, so the latest enter or exit wins.
 */
using UnityEngine;

public class ShurikenDistanceTrigger : Trigger
{
    [Header("추가될 수리검 거리")]
    [SerializeField]
    private float additiveDistance;

    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        SetShurikenAdditiveDistance(additiveDistance);
    }

    protected override void OnExit(Collider2D collider2D)
    {
        base.OnExit(collider2D);
        SetShurikenAdditiveDistance(0f);
    }

    private void SetShurikenAdditiveDistance(float distance)
    {
        Singleton<GameManager>.Instance.PlayerStateMachine.AdditiveShurikenDistance = distance;
    }
}
