/*
 * Deals lethal damage to enemies once when they enter the trigger, and to the player on every stay
 * callback, so a player who is still inside is hit as soon as invincibility ends.
 */
using UnityEngine;

/// <summary>
/// トゲ等の設置型トラップ用スクリプト。
/// - OnTriggerEnter2D: 敵レイヤーのエンティティにダメージ (amount: 999999) を与え、カメラを揺らす
/// - OnTriggerStay2D: プレイヤーが無敵・死亡状態でない場合はダメージ (amount: 999999) を与える
/// </summary>
public class SettedSpike : MonoBehaviour
{
    private CircleCollider2D circleCollider;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Enemy)
        {
            // Colliders with no matching entity get no damage because of the null-conditional, but
            // the camera shake still plays for any enemy-layer collider.
            Singleton<GameManager>.Instance.GetEntity(other.transform)?.RequestDamage(new DamageInfo() { Amount = 999999f });
            Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.layer == VelvaBex.LayerMask.GetLayer.Player)
        {
            PlayerStateMachine playerStateMachine = Singleton<GameManager>.Instance.PlayerStateMachine;
            // The check runs on every stay callback, so an invincible or dead player is skipped
            // only for as long as that state lasts.
            if (playerStateMachine.Entity.IsInvincible || playerStateMachine.Entity.IsDead) return;
            playerStateMachine.Entity.RequestDamage(new DamageInfo() { Amount = 999999f });
        }
    }
}
