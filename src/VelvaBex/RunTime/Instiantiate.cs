using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Creates objects from Addressables prefabs.
    /// </summary>
    public static class Instiantiate
    {
        /// <summary>
        /// Loads the prefab at address, makes a copy under parent and hands back its T component;
        /// null when the load fails or the copy has no T.
        /// </summary>
        public static async Task<T> CreateAsync<T>(string address, Transform parent) where T : Component
        {
            var handle = Addressables.LoadAssetAsync<GameObject>(address);
            await handle.Task;

            if (handle.Status != AsyncOperationStatus.Succeeded || handle.Result == null)
            {
                Debug.LogError($"[Instiantiate] Failed to load {address}: {handle.OperationException}");
                return null;
            }

            GameObject instance = UnityEngine.Object.Instantiate(handle.Result, parent);
            return instance.GetComponent<T>();
        }
    }
}
