/*
 * Pools particle-system effects whose prefab table arrives asynchronously. Initialize sets the
 * parent, initializes the charge-point spawner and starts an Addressables load. Only when that
 * load succeeds does the base class build its per-key pools from the profile's dictionary.
 * CreateObject pops an effect and, unless isTimeScale is false, records its child particle systems
 * so OnTimeScaleChanged can set their simulation speed. The last time scale received is kept, so
 * effects recorded later start at the current speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[Serializable]
public class EffectPoolingManager : ObjectPooling<ParticleSystem>
{
    /// <summary>
    /// Keyed by pooled instance; an entry is added only once per instance, so a reused instance
    /// keeps the child list recorded on its first scaled pop.
    /// </summary>
    Dictionary<ParticleSystem, List<ParticleSystem>> TimeSlowEffect = new Dictionary<ParticleSystem, List<ParticleSystem>>();
    
    public ShurikenChargePointSpawner ShurikenChargePointSpawner; 

    private EffectProfil effectProfil;

    private float timeScale = 1f;

    public override void Initialize(Transform transform)
    {
        parent = transform;

        ShurikenChargePointSpawner.Initialize(parent);
        
        var effectProfilAsync = Addressables.LoadAssetAsync<EffectProfil>("EffectProfile");
        effectProfilAsync.Completed += OnProfileLoaded;
    }

    private void OnProfileLoaded(AsyncOperationHandle<EffectProfil> handle)
    {
        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            effectProfil = handle.Result;
            objectDictionary = effectProfil.Dic_Effect;
            // The base pools are built only here, after objectDictionary is replaced, because the
            // base creates one pool per entry of that dictionary; a Pop before this finds no pool,
            // logs an error and returns null.
            base.Initialize(this.parent);
        }
        else
        {
            Debug.LogError($"Failed to load EffectProfil from Addressables: {handle.DebugName}");
        }
    }
    
    public GameObject CreateObject(string key, bool isTimeScale = true)
    {
        var obj = Pop(key);

        if (isTimeScale && !TimeSlowEffect.ContainsKey(obj))
        {
            var particleSystems = obj.GetComponentsInChildren<ParticleSystem>().ToList();
            TimeSlowEffect[obj] = particleSystems;
            
            foreach (var particleSystem in particleSystems)
            {
                var main = particleSystem.main;
                main.simulationSpeed = this.timeScale;
            }
        }
        
        return obj.gameObject;
    }

    public override void OnTimeScaleChanged(float timeScale)
    {
        this.timeScale = timeScale;
        
        foreach (var TimeSlowEffectPair in TimeSlowEffect)
        {
            foreach (var particleSystem in TimeSlowEffectPair.Value)
            {
                var main = particleSystem.main;
                main.simulationSpeed = this.timeScale;
            }
        }
    }

    public override void ReleaseAll()
    {
        base.ReleaseAll();

        ShurikenChargePointSpawner.ReleaseAll();
    }
}
