using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Anything in a play scene that has health and can be hit: the player, enemies and stage
/// objects. RequestDamage is the only way health changes through a hit:
/// 1. a dead entity ignores every request;
/// 2. AcceptHealthChange may refuse the change (onDamageCanceled is raised) or alter it;
/// 3. an invincible entity keeps its health on damage but still raises onDamaged, so the hit
///    shows; heals (a negative Amount) always apply, up to MaximumHealth;
/// 4. the events follow in this order: onDamaged (for damage), onHealthChanged and
///    onHealthRatioChanged (when the health moved), then onDead once, when health first falls
///    from above 0 to 0 or below. A listener of onDead may turn the killing hit into a heal by
///    making its Amount negative; the entity then takes that heal and stays alive.
/// </summary>
public abstract class InGameEntity : MonoBehaviour, IDataPersistence
{
    [SerializeField] private string id;
    [SerializeField] private bool spawnable = true;
    [SerializeField] private ShurikenComponent shurikenComponent = new ShurikenComponent();

    public UnityEvent<DamageInfo> onDead = new UnityEvent<DamageInfo>();
    public UnityEvent<DamageInfo> onDamaged = new UnityEvent<DamageInfo>();
    public UnityEvent<DamageInfo> onDamageCanceled = new UnityEvent<DamageInfo>();
    public UnityEvent<float> onHealthChanged = new UnityEvent<float>();
    public UnityEvent<float> onHealthRatioChanged = new UnityEvent<float>();

    public string ID { get => id; set => id = value; }

    /// <summary>
    /// Whether the sequence that owns this entity turns it on when the sequence is streamed in.
    /// </summary>
    public bool Spawnable => spawnable;

    public bool IsTargetable { get; set; } = true;
    public bool IsInvincible { get; set; }
    public bool IsDead { get; set; }

    /// <summary>
    /// Starts at MaximumHealth until something sets it. It is not held at 0: damage past the
    /// last point takes it below zero.
    /// </summary>
    public float Health
    {
        get => isHealthSet ? health : MaximumHealth;
        set
        {
            health = value;
            isHealthSet = true;
        }
    }

    public float HealthRatio => MaximumHealth > 0f ? Health / MaximumHealth : 0f;

    public ShurikenComponent ShurikenComponent
    {
        get => shurikenComponent;
        set => shurikenComponent = value;
    }

    /// <summary>
    /// The running RequestDelayedDamage routine, or null.
    /// </summary>
    public Coroutine delayedDamageCoroutine;

    protected abstract float MaximumHealth { get; }

    private float health;
    private bool isHealthSet;
    private Dictionary<Type, object> entityComponents;

    public float GetMaxHealth() => MaximumHealth;

    /// <summary>
    /// Last say on a hit before it changes health; returning false refuses it.
    /// </summary>
    protected virtual bool AcceptHealthChange(ref DamageInfo damageInfo)
    {
        return true;
    }

    protected virtual void OnDamaged(DamageInfo damageInfo)
    {
        onDamaged.Invoke(damageInfo);
    }

    public void RequestDamage(float amount, InGameEntity source)
    {
        RequestDamage(new DamageInfo { Amount = amount, Source = source });
    }

    public void RequestDamage(DamageInfo damageInfo)
    {
        if (IsDead)
        {
            return;
        }

        if (!AcceptHealthChange(ref damageInfo))
        {
            onDamageCanceled.Invoke(damageInfo);
            return;
        }

        ApplyHealthChange(damageInfo, !IsInvincible || damageInfo.Amount < 0f);
    }

    /// <summary>
    /// Takes all remaining health at once, past invincibility and AcceptHealthChange.
    /// </summary>
    public void Kill()
    {
        if (IsDead)
        {
            return;
        }

        IsInvincible = false;
        float amount = Health > 0f ? Health : MaximumHealth;
        ApplyHealthChange(new DamageInfo { Amount = amount, Source = this }, true);
    }

    /// <summary>
    /// Repeats the hit every interval seconds, the first one at once, until
    /// StopRequestDelayedDamage; a new request replaces the running one.
    /// </summary>
    public void RequestDelayedDamage(DamageInfo damageInfo, float interval)
    {
        StopRequestDelayedDamage();
        delayedDamageCoroutine = StartCoroutine(DelayedDamageRoutine(damageInfo, interval));
    }

    public void StopRequestDelayedDamage()
    {
        if (delayedDamageCoroutine != null)
        {
            StopCoroutine(delayedDamageCoroutine);
            delayedDamageCoroutine = null;
        }
    }

    private IEnumerator DelayedDamageRoutine(DamageInfo damageInfo, float interval)
    {
        while (true)
        {
            RequestDamage(damageInfo);
            yield return new WaitForSeconds(interval);
        }
    }

    private void ApplyHealthChange(DamageInfo damageInfo, bool changesHealth)
    {
        float previousHealth = Health;
        if (changesHealth)
        {
            float newHealth = previousHealth - damageInfo.Amount;
            if (damageInfo.Amount < 0f)
            {
                newHealth = Mathf.Min(newHealth, MaximumHealth);
            }

            Health = newHealth;
        }

        OnHealthChangeAccepted(damageInfo);

        if (damageInfo.Amount >= 0f)
        {
            OnDamaged(damageInfo);
        }

        // Listeners of onDamaged may have set the health themselves, so it is read again here.
        if (Health != previousHealth)
        {
            RaiseHealthEvents();
        }

        if (!IsDead && previousHealth > 0f && Health <= 0f)
        {
            IsDead = true;
            onDead.Invoke(damageInfo);

            if (damageInfo.Amount < 0f)
            {
                // A listener turned the killing hit into a heal.
                IsDead = false;
                Health = Mathf.Min(Health - damageInfo.Amount, MaximumHealth);
                RaiseHealthEvents();
            }
            else
            {
                OnDeathSettled(damageInfo);
            }
        }
    }

    /// <summary>
    /// Runs once death is final, after onDead.
    /// </summary>
    protected virtual void OnDeathSettled(DamageInfo damageInfo)
    {
    }

    private void RaiseHealthEvents()
    {
        onHealthChanged.Invoke(Health);
        onHealthRatioChanged.Invoke(HealthRatio);
    }

    /// <summary>
    /// Runs for every accepted hit, after health has moved and before the events.
    /// </summary>
    protected virtual void OnHealthChangeAccepted(DamageInfo damageInfo)
    {
        // Tutorial conditions listen for hits on an entity by its ID.
        var gameManager = Singleton<GameManager>.Instance;
        if (gameManager != null)
        {
            gameManager.EventBusManager.Publish(new HitEvent
            {
                TargetID = ID,
                AttackType = damageInfo.AttackType,
                WeakPointIndex = damageInfo.Index
            });
        }
    }

    #region Components

    public void RegisterComponent<T>(T component)
    {
        EntityComponents[typeof(T)] = component;
    }

    /// <summary>
    /// The component registered under T, or else the first one that is a T; null when none is.
    /// </summary>
    public T GetEntityComponent<T>() where T : class
    {
        if (EntityComponents.TryGetValue(typeof(T), out var component))
        {
            return component as T;
        }

        foreach (var value in EntityComponents.Values)
        {
            if (value is T match)
            {
                return match;
            }
        }

        return null;
    }

    /// <summary>
    /// Hands a shuriken that hit this entity to the entity's T component.
    /// </summary>
    public void RequestComponent<T>(ShurikenObject shuriken, PlayerStateMachine player) where T : ShurikenComponent
    {
        GetEntityComponent<T>()?.RequestShuriken(this, shuriken, player);
    }

    /// <summary>
    /// Every entity carries its shuriken component from the start.
    /// </summary>
    private Dictionary<Type, object> EntityComponents
    {
        get
        {
            if (entityComponents == null)
            {
                entityComponents = new Dictionary<Type, object>();
                if (shurikenComponent != null)
                {
                    entityComponents[typeof(ShurikenComponent)] = shurikenComponent;
                }
            }

            return entityComponents;
        }
    }

    #endregion

    #region Save

    protected string SaveKey(string key)
    {
        return ID + "_" + key;
    }

    /// <summary>
    /// Stores whether the entity is dead.
    /// </summary>
    public virtual Dictionary<string, object> SaveData()
    {
        return new Dictionary<string, object>
        {
            { SaveKey("IsDead"), IsDead }
        };
    }

    /// <summary>
    /// An entity saved dead comes back dead and switched off.
    /// </summary>
    public virtual void LoadData(Dictionary<string, object> data)
    {
        if (data.TryGetValue(SaveKey("IsDead"), out var isDeadObj) && isDeadObj is bool isDead && isDead)
        {
            IsDead = true;
            Health = 0f;
            gameObject.SetActive(false);
        }
    }

    #endregion
}
