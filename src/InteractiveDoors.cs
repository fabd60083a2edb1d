/*
 * InteractiveDoorParticle bundles the body, renderer and object of one door piece. InteractiveDoor
 * decides in AcceptHealthChange whether a hit breaks it. Hits after death, or hits rejected by the
 * base class, return false. A common attack on a door whose type is exactly AffectedByAttack plus
 * AffectedByStrongAttack only flashes, shakes and sounds. Any other hit breaks the door and flings
 * and fades its pieces, and SaveData then writes IsDead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

[System.Serializable]
public class InteractiveDoorParticle
{
    public Rigidbody2D rigidbody;
    public SpriteRenderer spriteRenderer;
    public GameObject gameObject;
}

public class InteractiveDoor : InteractiveObjectInGame
{
    /// <summary>
    /// When set, this shuriken is destroyed on a break or strong hit unless the attack is a
    /// ShurikenDash.
    /// </summary>
    [HideInInspector]
    public ShurikenObject shuriken;
    [SerializeField] private InteractiveDoorParticle[] interactiveDoorParticles;
    [SerializeField]private float DestroyTime = 2.5f;
    private SpriteRenderer[] spriteRenderers;
    
    

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        // Health at or below zero rejects further hits before the base check runs.
        if (Health <= 0f || !base.AcceptHealthChange(ref damageInfo))
        {
            return false;
        }
        if(damageInfo.AttackType == AttackType.StrongAttack)
        {
            if (!ShurikenComponent.canShurikenHit)
            {
                // The sound depends on the static ShurikenComponent.canShurikenHit: false gives
                // "MetalDoorBreak" here, true gives "DoorBreak" further down.
                PlayDoorBreakSound("MetalDoorBreak");
            }
            if (shuriken && damageInfo.AttackType != AttackType.ShurikenDash)
            {
                shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
            }
        }
        
        // Equality needs both flags and nothing else; a door with only AffectedByAttack does not
        // match, so a common attack breaks it.
        if (InteractableType == (InteractableType.AffectedByAttack | InteractableType.AffectedByStrongAttack) &&
            damageInfo.AttackType == AttackType.CommonAttack)
        {
            Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
            
            PlayHitEffect();
            
            if (!ShurikenComponent.canShurikenHit)
            {
                PlayDoorBreakSound("MetalDoorHit");
            }
            return false;
        }

        if (ShurikenComponent.canShurikenHit)
        {
            PlayDoorBreakSound("DoorBreak");
        }
        if (shuriken && damageInfo.AttackType != AttackType.ShurikenDash)
        {
            shuriken.TryDestroyShuriken(ShurikenObject.ShurikenDisappearType.HardWall);
        }
        gameObject.layer = VelvaBex.LayerMask.GetLayer.Door;
        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(
            damageInfo.AttackType == AttackType.StrongAttack ? CameraShakeType.DoorBreak : CameraShakeType.Attack);
        CalculateParticles(damageInfo);
        
        IsDataChanged = true;

        return true;
    }

    private void PlayHitEffect()
    {
        // 피해 눈 뜨는 효과
        foreach (var particle in interactiveDoorParticles)
        {
            // Renderer.material gives each renderer its own copy. A single yoyo loop only rises to
            // 1 over 0.035 s, and OnComplete then sets the blend straight back to 0.
            particle.spriteRenderer.material.DOFloat(1, "_HitEffectBlend", 0.035f)
                .SetLoops(1, LoopType.Yoyo)
                .OnComplete(() =>
                {
                    particle.spriteRenderer.material.SetFloat("_HitEffectBlend", 0f);
                });
        }
    }

    private void PlayDoorBreakSound(string soundName)
    {
        Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue(soundName, out EventReference sound);
        Singleton<FmodSfxPool>.Instance.Borrow(sound, transform, true).start();
    }
    
    private void CalculateParticles(DamageInfo damageInfo)
    {
        foreach (var par in interactiveDoorParticles)
        {
            var randAngle = UnityEngine.Random.Range(-90f, 90f);
            // Without KnockbackInfo the pieces fly away from the source: a door at x 3 hit from x
            // 5 gives −1, to the left.
            var knockBackDir = damageInfo.KnockbackInfo == null? Mathf.Sign(transform.position.x - damageInfo.Source.transform.position.x) : damageInfo.KnockbackInfo.DirectionX;
            var baseDir = Vector3.right * knockBackDir;
            // A random turn of up to 90° either way spreads the pieces over the half circle facing
            // that direction.
            Vector3 effectDir = Quaternion.Euler(0, 0, randAngle) * baseDir;
            par.gameObject.layer = VelvaBex.LayerMask.GetLayer.Door;
            par.rigidbody.bodyType = RigidbodyType2D.Dynamic;
            // Heavier pieces move slower: mass 2 gives a speed of 25.
            par.rigidbody.velocity = effectDir * 50f / par.rigidbody.mass;
        }
        StartCoroutine(FadeAndDestroyParticles());
    }
    
    

    private IEnumerator FadeAndDestroyParticles()
    {
        float timer = 0f;

        // Alpha falls linearly from 1 to 0; with DestroyTime 2.5 it is 0.5 at 1.25 s, and the
        // objects are destroyed after the loop.
        while (timer < DestroyTime)
        {
            timer += Time.deltaTime;
            float t = Mathf.Lerp(1f, 0f, timer / DestroyTime);

            foreach (var par in interactiveDoorParticles)
            {
                if (par.spriteRenderer != null)
                {
                    Color color = par.spriteRenderer.color;
                    color.a = t;
                    par.spriteRenderer.color = color;
                }
            }

            yield return null;
        }

        foreach (var par in interactiveDoorParticles)
        {
            if (par.gameObject != null)
            {
                Destroy(par.gameObject);
            }
        }
    }

    protected override void OnWeakPointChanged(WeakPointInfo weakPointInfo)
    {
        base.OnWeakPointChanged(weakPointInfo);
        RequestDamage(new DamageInfo
        {
            Amount = 10,
            Source = weakPointInfo.Source,
        });
    }


    public override Dictionary<string, object> SaveData()
    {
        if (IsDataChanged)
        {
            IsDataChanged = false;
            var result = new Dictionary<string, object>();
            result.Add(SaveKey("IsDead"), IsDead);
            return result;
        }

        return null;
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        // Without an entry, IsDead keeps its current value, which still decides whether the pieces
        // are shown.
        if (data.TryGetValue(SaveKey("IsDead"), out var isDeadObj))
        {
            IsDead = (bool)isDeadObj;
        }
        
        foreach (var particle in interactiveDoorParticles)
        {
            particle.gameObject.SetActive(!IsDead);
        }
    }
}
