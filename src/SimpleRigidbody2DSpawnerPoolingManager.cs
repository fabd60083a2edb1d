/*
 * Builds the pool of SimpleRigidbody2DSpawner prefabs from an addressable profile. Initialize
 * records the parent and starts the load, and OnProfileLoaded fills a new key-to-GameObject
 * dictionary before calling the base setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class SimpleRigidbody2DSpawnerPoolingManager : ObjectPooling<SimpleRigidbody2DSpawner>
{
	private SimpleRigidbody2DSpawnerProfile spawnerProfile;

    
	public override void Initialize(Transform transform)
	{
		this.parent = transform;
		// SimpleRigidbody2DSpawnerProfile 비동기 로딩
		Addressables.LoadAssetAsync<SimpleRigidbody2DSpawnerProfile>("SimpleRigidbody2DSpawnerProfile").Completed += OnProfileLoaded;
	}
	private void OnProfileLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<SimpleRigidbody2DSpawnerProfile> handle)
	{
		if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
		{
			spawnerProfile = handle.Result;
			this.objectDictionary = new Dictionary<string, GameObject>();
			foreach (KeyValuePair<string, SimpleRigidbody2DSpawner> kv in spawnerProfile.Dic_Spawner)
			{
				// Entries whose spawner is null get no key in the dictionary; on a failed load the
				// base setup never runs.
				if (kv.Value != null)
				{
					this.objectDictionary.Add(kv.Key, kv.Value.gameObject);
				}
			}
			base.Initialize(this.parent);
		}
		else
		{
			Debug.LogError("Failed to load SimpleRigidbody2DSpawnerProfile from Addressables: " + handle.DebugName);
		}
	}
}
