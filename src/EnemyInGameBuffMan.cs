/*
 * Buffing enemy that covers a list of other enemies: each covered enemy gets an invisibility and
 * no-shuriken-hit buff, a line drawn from this object to it, and a scaled shield sprite parented
 * to it. Enemies whose grandparent holds a SpawnManager are covered when they raise OnActivated,
 * and the rest are covered one frame after Start. When a covered enemy dies, its line and shield
 * fade out. When this object dies, every listed enemy's buff is reset, the subscriptions are
 * dropped and the remaining effects fade. The line and shield dictionaries are keyed by enemy and
 * are filled and emptied together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Enemy;
using Enemy.StateMachine;
using UnityEngine;
using UnityEngine.Events;

public class EnemyInGameBuffMan : EnemyInGameObject
{
    [SerializeField, FoldoutGroup("References")]
    private float fadeOutTime = 1;
    [SerializeField, FoldoutGroup("세팅")]
    private List<EnemyStateMachine> enemies;
    [FoldoutGroup("References"), SerializeField]
    private EnemyProfile buffManProfile;
    [SerializeField]
    private EnemyBuffType BuffType;
    [FoldoutGroup("References"), SerializeField]
    private LineRenderer lineRendererRef;
    [FoldoutGroup("References"), SerializeField, Header("(0 : 검사) (1 : 조총, 자폭) (2 : 궁병, 드릴, 포탄)")]
    private List<float> shieldEffectSizeOffset;
    [FoldoutGroup("References"), SerializeField]
    private GameObject shieldEffect;
    [FoldoutGroup("References"), SerializeField]
    private Animator animator;
    /// <summary>
    /// Holds only the most recently built lambda; the per-enemy copies live in onDeadHandlers.
    /// </summary>
    private UnityAction<DamageInfo> onDeadHandler;
    private Dictionary<EnemyStateMachine, UnityAction<DamageInfo>> onDeadHandlers = new();
    /// <summary>
    /// Also records which enemies are already buffed: HandleActivated skips any enemy found here,
    /// so repeated activations add no second buff or line.
    /// </summary>
    Dictionary<EnemyStateMachine, GameObject> lineDictionary = new();
    Dictionary<EnemyStateMachine, GameObject> shieldEffects = new();

    protected override float MaximumHealth => buffManProfile.f_maximumHealth;

    /// <summary>
    /// Health is filled from the profile before Start, and the request makes this object itself
    /// immune to shuriken hits.
    /// </summary>
    private void Awake()
    {
        Health = MaximumHealth;
        BuffComponent.RequestBuff(new BuffInfo
        {
            CanShurikenHit = false
        });
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        // Defers all wiring to listed enemies by one frame after Start.
        yield return null;

        foreach (EnemyStateMachine enemy in enemies)
        {
            // Every listed enemy must have a parent transform; its grandparent decides whether the
            // enemy is covered on activation or at once.
            Transform grandParent = enemy.transform.parent.parent;
            if (grandParent != null && grandParent.TryGetComponent(out SpawnManager _))
            {
                enemy.OnActivated += HandleActivated;
                // Each enemy's handler is kept per enemy, and OnDead removes it from that enemy.
                onDeadHandler = (info) => OnEnemyDead(enemy, info);
                enemy.Entity.onDead.AddListener(onDeadHandler);
                onDeadHandlers[enemy] = onDeadHandler;
            }
            else
            {
                HandleActivated(enemy);
            }
        }

        Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);
    }

    /// <summary>
    /// The shake and the Destroy trigger run on every call, including when the base returns false
    /// because health is already at or below zero.
    /// </summary>
    protected override bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        bool result = base.AcceptHealthChange(ref damageInfo);
        Singleton<CameraShakeManager>.Instance.GenerateCameraShake(CameraShakeType.Attack);
        animator.SetTrigger("Destroy");

        return result;
    }

    protected override void OnDead(DamageInfo damageInfo)
    {
        base.OnDead(damageInfo);

        // Resets buffs on all listed enemies, whether or not they were covered yet.
        foreach (EnemyStateMachine enemy in enemies)
        {
            enemy.Entity.BuffComponent.ResetBuff();
        }

        foreach (EnemyStateMachine enemy in enemies)
        {
            enemy.OnActivated -= HandleActivated;
            if (onDeadHandlers.TryGetValue(enemy, out UnityAction<DamageInfo> handler))
                enemy.Entity.onDead.RemoveListener(handler);
            DestroyEffects(enemy);
        }

        if (this.gameObject != null)
            Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnBeforeSceneChanged);
    }

    private void HandleActivated(EnemyStateMachine enemy)
    {
        // An enemy that already holds a line is left as it is.
        if (!lineDictionary.TryGetValue(enemy, out _))
        {
            Buff(enemy);
            BuffEffectRoutine(enemy);
        }
    }

    private void BuffEffectRoutine(EnemyStateMachine target)
    {
        LineRenderer line = Instantiate(lineRendererRef, transform.position, Quaternion.identity);
        line.TryGetComponent(out BuffLineRenderer buffLine);
        buffLine.target = target.transform;

        // Dictionary.Add throws on a duplicate key; the check in HandleActivated keeps each enemy
        // to one entry.
        lineDictionary.Add(target, line.gameObject);
        line.positionCount = 2;
        line.SetPosition(0, transform.position);
        line.SetPosition(1, target.transform.position);
        float shieldSize = 0;
        // Picks the shield scale by the enemy's concrete type. For example, an EnemyBombMan takes
        // entry 1, and any type not listed keeps 0, so its shield is created at zero scale.
        switch (target)
        {
            case EnemySwordMan _:
                shieldSize = shieldEffectSizeOffset[0];
                break;
            case EnemyRifleMan _:
            case EnemyBombMan _:
                shieldSize = shieldEffectSizeOffset[1];
                break;
            case EnemyBowMan _:
            case EnemySpikeMan _:
            case EnemyGunMan _:
                shieldSize = shieldEffectSizeOffset[2];
                break;
        }

        // Parented to the enemy without keeping world position, so it follows the enemy and its
        // scale is relative to the enemy.
        GameObject effect = Instantiate(shieldEffect, target.transform, false);
        effect.transform.localScale = new Vector3(shieldSize, shieldSize, shieldSize);
        shieldEffects.Add(target, effect);
    }

    private void Buff(EnemyStateMachine enemy)
    {
        enemy.Entity.BuffComponent.RequestBuff(new BuffInfo
        {
            Invisible = true,
            CanShurikenHit = false
        });
    }

    private void OnEnemyDead(EnemyStateMachine enemy, DamageInfo damageInfo)
    {
        DestroyEffects(enemy);
    }

    private void DestroyEffects(EnemyStateMachine enemy)
    {
        // Returns early for enemies that were never covered or were already cleaned up, so a
        // second call for the same enemy does nothing.
        if (!lineDictionary.TryGetValue(enemy, out GameObject line))
            return;
        lineDictionary.Remove(enemy);
        line.TryGetComponent(out LineRenderer lr);
        // Destroy waits for the fade to complete, so the line stays visible for fadeOutTime
        // seconds after its entry is removed.
        lr.material.DOFade(0, fadeOutTime).OnComplete(() => Destroy(line));

        shieldEffects.TryGetValue(enemy, out GameObject eff);
        shieldEffects.Remove(enemy);
        eff.TryGetComponent(out SpriteRenderer sr);
        sr.DOFade(0, fadeOutTime).OnComplete(() => Destroy(eff));
    }

    /// <summary>
    /// Destroys the lines at once, without fading, and leaves the dictionary entries and the shield
    /// effects in place.
    /// </summary>
    private void OnBeforeSceneChanged(SceneRoot arg0)
    {
        foreach (var line in lineDictionary)
        {
            Destroy(line.Value);
        }
    }

    /// <summary>
    /// Destroys lines immediately, as before a scene change, then drops the scene-change
    /// subscription.
    /// </summary>
    protected void OnDisable()
    {
        foreach (var line in lineDictionary)
        {
            Destroy(line.Value.gameObject);
        }

        if (this.gameObject != null)
            Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.RemoveListener(OnBeforeSceneChanged);
    }
}
