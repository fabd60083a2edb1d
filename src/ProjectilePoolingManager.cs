/*
 * Builds the projectile pool from an addressable ProjectileProfile. Initialize stores the parent
 * and starts the load; on success OnProfileLoaded copies each non-null projectile's GameObject
 * into a fresh key-to-prefab dictionary before running the base pool setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
[System.Serializable]
public class ProjectilePoolingManager : ObjectPooling<Projectile>
{
    private ProjectileProfile projectileProfile;

    
    public override void Initialize(Transform transform)
    {
        this.parent = transform;
        // ProjectileProfile 비동기 로딩
        Addressables.LoadAssetAsync<ProjectileProfile>("ProjectileProfile").Completed += OnProfileLoaded;
    }
    private void OnProfileLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<ProjectileProfile> handle)
    {
        if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
            projectileProfile = handle.Result;
            this.objectDictionary = new Dictionary<string, GameObject>();
            foreach (KeyValuePair<string, Projectile> kv in projectileProfile.Dic_Projecttile)
            {
                // Null entries are skipped, so their keys are absent from the pool; a failed load
                // leaves the base setup uncalled.
                if (kv.Value != null)
                {
                    this.objectDictionary.Add(kv.Key, kv.Value.gameObject);
                }
            }
            base.Initialize(this.parent);
        }
        else
        {
            Debug.LogError("Failed to load ProjectileProfile from Addressables: " + handle.DebugName);
        }
    }
}
