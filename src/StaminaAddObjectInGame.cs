/*
 * On its first hit, gives the player staminaAmount stamina, disables its circle collider and fades
 * its sprite out over one second; later hits change nothing but still return true.
 */
using DG.Tweening;
using UnityEngine;


public class StaminaAddObjectInGame : InteractiveObjectInGame
{
    [SerializeField] private float staminaAmount = 100;
    
    private bool isAttacked;

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        if (!isAttacked)
        {
            GameManager.Instance.PlayerStateMachine.PlayerRunTimeData.AddStamina(staminaAmount);
            isAttacked = true;
            GetComponent<CircleCollider2D>().enabled = false;
            GetComponent<SpriteRenderer>().DOFade(0, 1f);
        }

        return true;
    }

    protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        base.OnWeakPointChanged(weakPointInfo);
        // A weak point change becomes a 10-damage hit through the same path.
        RequestDamage(new DamageInfo
        {
            Amount = 10,
            Source = weakPointInfo.Source,
        });
    }
}
