/*
 * A breakable cage holding a fox, hung from a HingeJoint2D attached to the rigi body. Each hit
 * pushes the cage away from the player, flashes the sprites, shakes the camera and spawns charge
 * points at the fox. The hit that would bring health to zero or below breaks the hinge. While
 * health is above zero, LateUpdate keeps the fox and prison visuals on this transform. Once health
 * reaches zero, the prison is thrown as a dynamic body and the fox is hidden.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;

public class FoxPrison : InteractiveObjectInGame
{
   /// <summary>
   /// Fixed at 300 and overriding the base property, so the inspector MaxHealth value is not used
   /// here.
   /// </summary>
   protected override float MaximumHealth { get;} = 300;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private float velocityAmount = 10;
    [SerializeField] private GameObject fox;
    [SerializeField] private SpriteRenderer foxSpriteRenderer;
    [SerializeField] private Animator foxAnimator;
    [SerializeField] private Rigidbody2D foxRigidbody2D;
    [SerializeField] private GameObject prison;
    [SerializeField] private SpriteRenderer prisonSpriteRenderer;
    [SerializeField] private Rigidbody2D prisonRigidbody;
    [SerializeField] private float time;
    [SerializeField] private float brightness;
    
    [Space(15)]
    [SerializeField] private HingeJoint2D hinge;
    [SerializeField] private Rigidbody2D rigi;
    Coroutine coroutine;
    protected  void OnEnable()
    {
        hinge.connectedBody = rigi;
    }
    private void Start()
    {
        Health = MaximumHealth;
        // Each renderer gets its own material copy, so the shader properties set later change only
        // this cage.
        prisonSpriteRenderer.material = Instantiate(prisonSpriteRenderer.material);
        foxSpriteRenderer.material = Instantiate(foxSpriteRenderer.material);
    }
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // rigi is cleared when the hinge breaks, so later hits return true without the push and
        // effects.
        if (rigi == null)
        {
            return true;
        }
        
        Movement(damageInfo);
        
        StartCoroutine(HitEffect());
        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.CashPack);
        Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.ShurikenChargePointSpawner.SpawnShurikenChargePoint(fox.transform.position, 9);
        return true;
    }
    IEnumerator HitEffect()
    { 
        Material mat = spriteRenderer.material;

        mat.SetFloat("_HitEffectBlend", 1);
        prisonSpriteRenderer.material.SetFloat("_HitEffectBlend", 1);
        
        yield return new WaitForSeconds(0.1f);
        
        mat.SetFloat("_HitEffectBlend", 0);
        prisonSpriteRenderer.material.SetFloat("_HitEffectBlend", 0);
    }
    private void LateUpdate()
    {
        if (Health > 0)
        {
            fox.transform.position = transform.position;
            fox.transform.rotation = transform.rotation;
            prison.transform.position = transform.position;
            prison.transform.rotation = transform.rotation;
        }

        // 죽으면 상자 물리적용
        if (Health <= 0)
        {
            if (TryGetComponent<BoxCollider2D>(out BoxCollider2D collider))
            {
                // Disabling the collider here makes this block run only on the first LateUpdate
                // after death.
                if (collider.enabled)
                {
                    collider.enabled = false;
                    prisonRigidbody.bodyType = RigidbodyType2D.Dynamic;
                    // Uses the same away-from-player rule as Movement, applied once to the
                    // detached prison.
                    prisonRigidbody.velocity = Singleton<GameManager>.Instance.PlayerStateMachine.transform.position.x - transform.position.x > 0f ? Vector2.left * velocityAmount : Vector2.right * velocityAmount;
                    fox.gameObject.SetActive(false);
                }
            }
        }
    }
    IEnumerator FoxCashRoutine()
    { 
        fox.transform.rotation = Quaternion.Euler(0,0,0);
        foxAnimator.Play("Animation_PrisonFoxRoll");
        foxRigidbody2D.bodyType = RigidbodyType2D.Dynamic; // 물리 적용
        
        float brightTimer = 0;
        while (brightTimer < time)
        { 
            brightTimer += Time.deltaTime;
            // Glow climbs linearly from 0 to brightness over time seconds: with brightness 4 and
            // time 2, glow is 2 after 1 second.
            float ratio = brightTimer / time;
            foxSpriteRenderer.material.SetFloat("_Glow", ratio * brightness);

            if (foxRigidbody2D.velocity == Vector2.zero)
            {
                foxAnimator.Play("Animation_PrisonFoxIdle");
            }
            yield return null;
        }
        fox.gameObject.SetActive(false);
    }
    private void Movement(DamageInfo _damageInfo)
    {
        Transform player = Singleton<GameManager>.Instance.PlayerStateMachine.transform;
        // When the player is to the right (player x 5, cage x 2, difference 3 > 0), the body is
        // sent left at velocityAmount; otherwise it goes right.
        rigi.velocity = player.position.x - transform.position.x > 0f ? Vector2.left * velocityAmount : Vector2.right * velocityAmount;
        
        // 0 도달 시
        if (TryGetComponent<HingeJoint2D>(out HingeJoint2D hinge))
        {
            // Health is checked before the damage lands. At 300 health, hits of 100 break the
            // hinge on the third hit, since 100 - 100 = 0. Zero break force and torque let the
            // joint break under any load.
            if (Health - _damageInfo.Amount <= 0)
            {
                hinge.breakForce = 0;
                hinge.breakTorque = 0;
                rigi = null;
            }
        }
    }

  
}
