// Stand-in for Addressables: the start registers assets under the keys (and labels) the game loads; loads are
// handed back on a later frame through handles, a missing key fails with an error logged, Release forgets a handle.
using System;
using System.Collections.Generic;
using UnityEngine.AddressableAssets.StandIn;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.StandIn;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly List<LoadOperationBase> pending = new List<LoadOperationBase>();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Queue<TObject>(key, () =>
            {
                if (AddressableRegistry.assets.TryGetValue(key as string ?? "", out AddressableRegistry.Entry entry) && entry.asset is TObject asset)
                {
                    return (asset, null);
                }
                return (default(TObject), Missing<TObject>(key));
            });
        }

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            return Queue<IList<TObject>>(key, () =>
            {
                List<TObject> found = new List<TObject>();
                foreach (KeyValuePair<string, AddressableRegistry.Entry> pair in AddressableRegistry.assets)
                {
                    if ((Equals(pair.Key, key) || Array.IndexOf(pair.Value.labels, key as string) >= 0) && pair.Value.asset is TObject asset)
                    {
                        found.Add(asset);
                        callback?.Invoke(asset);
                    }
                }
                return found.Count > 0 ? (found, null) : (null, Missing<TObject>(key));
            });
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            // Release here only flags the shared operation so that IsValid turns false, and the
            // asset stays registered; Addressables instead counts references and unloads the asset
            // once the last handle is released.
            if (handle.Operation != null)
            {
                handle.Operation.released = true;
            }
        }

        private static AsyncOperationHandle<TObject> Queue<TObject>(object key, Func<(TObject, Exception)> load)
        {
            LoadOperation<TObject> op = new LoadOperation<TObject> { key = key, load = load };
            pending.Add(op);
            return new AsyncOperationHandle<TObject>(op);
        }

        private static Exception Missing<TObject>(object key)
        {
            return new Exception("InvalidKeyException: No Location found for Key=" + key + ", Type=" + typeof(TObject));
        }

        [LoopHook(LoopPhase.Reset)]
        private static void Reset()
        {
            pending.Clear();
        }

        [LoopHook(LoopPhase.EarlyUpdate)]
        private static void EarlyUpdate()
        {
            LoadOperationBase[] due = pending.ToArray();
            pending.Clear();
            foreach (LoadOperationBase op in due)
            {
                try
                {
                    op.Finish();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.AddressableAssets.StandIn
{
    public static class AddressableRegistry
    {
        internal sealed class Entry
        {
            internal object asset;
            internal string[] labels;
        }

        internal static readonly Dictionary<string, Entry> assets = new Dictionary<string, Entry>();

        // Makes an asset loadable under its key, and by any of its labels through LoadAssetsAsync. Kept across a
        // world reset, like the core's scene registry; registering a key again replaces its asset.
        public static void Register(string key, object asset, params string[] labels)
        {
            assets[key] = new Entry { asset = asset, labels = labels ?? new string[0] };
        }

        public static void Clear()
        {
            assets.Clear();
        }
    }
}
