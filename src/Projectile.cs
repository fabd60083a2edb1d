using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour,ITimeObject
{
    public Rigidbody2D rigid;
    [SerializeField] protected string destroyEffectKey;
    [SerializeField] protected Collider2D collider2D;
    protected Vector2 velocity;
    protected HashSet<Transform> excludedAttacks = new HashSet<Transform>();

    public int Damged { get; set; }

    public InGameEntity Shooter { get; private set; }

    void OnDisable()
    {
        // Unregisters from the time manager, matching the subscribe in Shoot, so pooled
        // projectiles are not rescaled while inactive.
        Singleton<GameManager>.Instance.TimeManager.DescribeTimeObject(transform);
    }
    /// <summary>
    /// 발사체 발사 메서드(힘 비례)
    /// </summary>
    /// <param name="moveSpeed"></param>
    public virtual void Shoot(int damage, float moveSpeed, InGameEntity shooter)
    {
        Shooter = shooter;
        // Hit exclusions reset each shot, so reused projectiles can hit earlier targets again.
        excludedAttacks.Clear();
        
        float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
        // Direction comes from the z rotation: a 90° rotation at speed 5 gives (0, 5).
        velocity = new Vector2(moveSpeed * Mathf.Cos(angle), moveSpeed * Mathf.Sin(angle));
        
        // The shot starts from rest, so the resulting speed depends only on the impulse and mass.
        rigid.velocity = Vector2.zero;
        rigid.AddForce(velocity, ForceMode2D.Impulse);
        
        Damged = damage;
        
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
    }

    /// <summary>
    /// 발사체 발사 메서드(속도 직접 설정)
    /// </summary>
    /// <param name="velocity"></param>
    public virtual void Shoot(int damage, Vector2 velocity, float gravity, InGameEntity shooter)
    {
        Shooter = shooter;
        excludedAttacks.Clear();
        
        rigid.gravityScale = gravity;
        // This overload sets velocity directly, so mass and prior motion have no effect.
        rigid.velocity = velocity;
       
        Damged = damage;
        
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this);
    }

    protected virtual void ApplyDamage(GameObject target)
    {
        // Damages the player by the shot's damage, whatever target is passed.
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.RequestDamage(new DamageInfo() { Amount = Damged });
    }

    public virtual void OnTimeScaleChanged(float timeScale)
    {

    }
}
