/*
 * Base for in-game enemy objects that adds hit feedback and weak-point display on top of the
 * entity's health handling. A health change is refused once health is at or below zero. Otherwise
 * it blends a hit shader value on every listed sprite renderer. It then either consumes the weak
 * points with a stack-based camera shake, or spawns an attack-hit effect, mirrored when the player
 * is to the right, with a normal shake. SetWeakPoint shows one child marker per weak point and
 * grows a range marker; ResetWeakPoint hides them and resets the weak-point component. Subclasses
 * react to death by overriding OnDead, which is wired to onDead on enable.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.Events;

public abstract class EnemyInGameObject : EnemyInGameEntity
{
    [FoldoutGroup("References")]
    [SerializeField]
    protected List<SpriteRenderer> spriteRenderers;
    [FoldoutGroup("References")]
    [SerializeField]
    protected GameObject weakPointGameObject;
    protected Transform weakPointRangeTransform;

    [SerializeField]
    private float weakPointRange = 1;
    /// <summary>
    /// Indexed by WeakPoint - 1 in SetWeakPoint, so it serves one to three weak points; for
    /// example, 2 weak points use 1.5.
    /// </summary>
    [SerializeField]
    private float[] weakPointRangeScale = new float[3] { 1f, 1.5f, 2f };
    [SerializeField]
    private float weakPointRangeTime = 0.5f;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Routes the entity's death event into the overridable OnDead.
        onDead.AddListener((data) => OnDead(data));
    }

    protected virtual void Start()
    {
        if (weakPointGameObject != null)
        {
            // Expects a child named EnemyWeakRange under the weak-point object; its X and Y are
            // set to weakPointRange, with Z at 0.
            weakPointRangeTransform = weakPointGameObject.transform.Find("EnemyWeakRange");
            weakPointRangeTransform.localScale = new Vector3(weakPointRange, weakPointRange, 0);
        }
    }

    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        if (Health <= 0)
        {
            return false;
        }

        // Drives _HitEffectBlend on each renderer through CoroutinUtil.StepBlit with 0.45 and
        // 0.15, and the completion callback sets it back to 0 so no renderer stays tinted.
        CoroutinUtil.StepBlit(this, 0.45f, 0.15f, (t) =>
        {
            foreach (var sr in spriteRenderers)
            {
                sr.material.SetFloat("_HitEffectBlend", t);
            }
        }, () =>
        {
            foreach (var sr in spriteRenderers)
            {
                sr.material.SetFloat("_HitEffectBlend", 0);
            }
        });

        // When weak points are present, the shake receives the current count before ResetWeakPoint
        // runs.
        if (WeakPoint > 0)
        {
            Singleton<CameraShakeManager>.Instance.ShurikenStackCameraShake(WeakPoint);
            ResetWeakPoint();
        }
        else
        {
            if (Singleton<GameManager>.Instance.PathFindingManager.Player.transform.position.x > transform.position.x)
            {
                CreateEffect("Eff_AttackHit", 0, true);
            }
            else
            {
                CreateEffect("Eff_AttackHit", 0);
            }

            Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
        }

        return true;
    }

    protected void ResetWeakPoint()
    {
        // This loop reads the current WeakPoint count, so it runs before the component reset
        // below.
        for (int i = 0; i < WeakPoint; i++)
            weakPointGameObject.transform.GetChild(i).gameObject.SetActive(false);

        switch (WeakPoint)
        {
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
        }
        EnemyWeakPointComponent.ResetWeakPoint();

        // The scale returns to one only when the marker was active; an inactive marker keeps
        // whatever scale it had.
        if (weakPointRangeTransform.gameObject.activeSelf)
        {
            weakPointRangeTransform.gameObject.SetActive(false);
            weakPointRangeTransform.localScale = Vector3.one;
        }
    }

    protected virtual void SetWeakPoint()
    {
        for (int i = 0; i < WeakPoint; i++)
            weakPointGameObject.transform.GetChild(i).gameObject.SetActive(true);

        if (!weakPointRangeTransform.gameObject.activeSelf)
        {
            weakPointRangeTransform.gameObject.SetActive(true);
        }

        // WeakPoint must be 1 to 3 here. For example, with 3 weak points and a first sprite at
        // local scale (2,2), the marker eases to (4,4,0) over weakPointRangeTime.
        var scale = weakPointRangeScale[WeakPoint - 1];
        Vector2 targetScale = spriteRenderers.First().transform.localScale * scale;
        weakPointRangeTransform.transform.DOScale(targetScale, weakPointRangeTime).SetEase(Ease.OutQuint);
    }

    protected virtual void OnDead(DamageInfo damageInfo)
    {

    }

    /// <summary>
    /// 이펙트 출력하는 메소드
    /// </summary>
    /// <param name="name"> 출력 시킬 이펙트 이름 </param>
    /// <param name="angle"> 몇도 회전시킬지 </param>
    /// <param name="isFlip"> 뒤집을지 여부 </param>
    /// <param name="isTimeScale"> 이펙트의 Animator 속도가 타임스케일의 영향을 받을지 여부 </param>
    public GameObject CreateEffect(string name, float angle, bool isFlip = false, bool isTimeScale = true)
    {
        // Takes the effect from the pool, places it at this object, sets its Z rotation to angle,
        // and sets its X scale to -1 when isFlip is true.
        GameObject beheadEff = Singleton<GameManager>.Instance.ObjectPoolingManager.EffectPoolingManager.CreateObject(name, isTimeScale);
        beheadEff.transform.position = transform.position;
        beheadEff.transform.localEulerAngles = new Vector3(0, 0, angle);
        beheadEff.transform.localScale = new Vector3(isFlip ? -1 : 1, 1, 1);
        return beheadEff;
    }
}
