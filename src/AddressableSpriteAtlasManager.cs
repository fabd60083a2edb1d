/*
 * Loads SpriteAtlas assets through Addressables and hands them to Unity's SpriteAtlasManager when
 * sprites ask for an atlas at runtime. Initialize must be driven as a coroutine, because it yields
 * on load handles. It subscribes to the atlas callbacks and then optionally preloads atlases,
 * either by one label or by a list of addresses, into a cache keyed by atlas name. A request is
 * answered from that cache first; otherwise the atlas is loaded on demand if that is allowed, or
 * answered with null. Release unsubscribes, releases every stored handle, empties the cache and
 * clears the initialized flag, so Initialize can run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

[Serializable]
public class AddressableSpriteAtlasManager
{
    [Header("Addressables Settings")]
    [Tooltip("아틀라스를 Addressables Label로 로드할지 여부")]
    [SerializeField] private bool _useLabels = true;
    
    [Tooltip("사용할 Addressables Label (기본: atlas)")]
    [SerializeField] private string _atlasLabel = "atlas";
    
    [Tooltip("개별 아틀라스 주소 리스트 (Label 미사용 시)")]
    [SerializeField] private List<string> _atlasAddresses = new List<string>()
    {
        "SpriteAtlas_Player 1", 
        "SpriteAtlas_Player 2",
        "SpriteAtlas_Player 3", 
        "SpriteAtlas_Enemy 1", 
        "SpriteAtlas_Enemy 2", 
        "SpriteAtlas_CutScene",
        "SpriteAtlas_TileMap&Object 1", 
        "SpriteAtlas_TileMap&Object 2", 
        "SpriteAtlas_Boss",
    };

    [Header("Preload Settings")]
    [Tooltip("게임 시작 시 모든 아틀라스를 미리 로드할지 여부")]
    [SerializeField] private bool _preloadAll = true;
    
    [Tooltip("온디맨드 로딩 허용 (필요할 때만 로드)")]
    [SerializeField] private bool _allowOnDemandLoading = true;

    [Header("Debug")]
    [SerializeField] private bool _enableDebugLogs = false;

    /// <summary>
    /// Keyed by SpriteAtlas.name, and OnAtlasRequested looks up by the requested name, so a cache
    /// hit needs the asset's name to equal that name.
    /// </summary>
    private Dictionary<string, SpriteAtlas> _loadedAtlases = new Dictionary<string, SpriteAtlas>();
    /// <summary>
    /// Holds every per-address and on-demand handle, failed ones included, so that CleanupAtlases
    /// can release them all.
    /// </summary>
    private List<AsyncOperationHandle<SpriteAtlas>> _atlasHandles = new List<AsyncOperationHandle<SpriteAtlas>>();
    private AsyncOperationHandle<IList<SpriteAtlas>> _labelHandle;
    private bool _isInitialized = false;

    public IEnumerator Initialize()
    {
        // After initialization has finished, a further call only logs a warning and leaves the
        // existing subscriptions as they are.
        if (_isInitialized)
        {
            LogWarning("SpriteAtlasManager already initialized!");
            yield break;
        }

        // SpriteAtlasManager 콜백 등록
        SpriteAtlasManager.atlasRequested += OnAtlasRequested;
        SpriteAtlasManager.atlasRegistered += OnAtlasRegistered;

        if (_preloadAll)
        {
            yield return PreloadAllAtlases();
        }

        _isInitialized = true;
        Log("SpriteAtlasManager initialized successfully!");
    }

    public void Release()
    {
        CleanupAtlases();
    }

    private IEnumerator PreloadAllAtlases()
    {
        if (_useLabels)
        {
            // The label path keeps its handle in _labelHandle, which CleanupAtlases releases.
            yield return LoadAtlasesByLabel(_atlasLabel);
        }
        else
        {
            foreach (var address in _atlasAddresses)
            {
                // Each load is yielded in turn, so addresses load one after another; a failed
                // address is logged and the loop goes on to the next.
                yield return LoadAtlasByAddress(address);
            }
        }
    }

    private IEnumerator LoadAtlasesByLabel(string label)
    {
        // The per-asset callback registers each atlas as soon as it is delivered, without waiting
        // for the whole label operation to complete.
        var handle = Addressables.LoadAssetsAsync<SpriteAtlas>(label, atlas =>
        {
            if (atlas != null)
            {
                RegisterAtlas(atlas);
            }
        });
        _labelHandle = handle;

        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            Log($"Loaded {handle.Result.Count} atlases with label '{label}'");
        }
        else
        {
            LogError($"Failed to load atlases with label '{label}': {handle.OperationException}");
        }
    }

    private IEnumerator LoadAtlasByAddress(string address)
    {
        var handle = Addressables.LoadAssetAsync<SpriteAtlas>(address);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            RegisterAtlas(handle.Result);
            Log($"Loaded atlas: {address}");
        }
        else
        {
            LogError($"Failed to load atlas '{address}': {handle.OperationException}");
        }

        // The handle is stored whether or not the load succeeded, so the cleanup still releases
        // it.
        _atlasHandles.Add(handle);
    }

    private void RegisterAtlas(SpriteAtlas atlas)
    {
        if (atlas == null) return;

        string atlasName = atlas.name;
        
        // The first atlas registered under a name wins; a later atlas with the same name is not
        // cached, although its handle is still tracked.
        if (!_loadedAtlases.ContainsKey(atlasName))
        {
            _loadedAtlases.Add(atlasName, atlas);
            Log($"Registered atlas: {atlasName} (Sprite Count: {atlas.spriteCount})");
        }
    }

    private void OnAtlasRequested(string atlasName, Action<SpriteAtlas> callback)
    {
        Log($"Atlas requested: {atlasName}");

        // A cached atlas is passed to the callback at once, and no load is started.
        if (_loadedAtlases.TryGetValue(atlasName, out var atlas))
        {
            callback?.Invoke(atlas);
            Log($"Provided cached atlas: {atlasName}");
            return;
        }

        if (_allowOnDemandLoading)
        {
            LoadAtlasOnDemand(atlasName, callback);
        }
        else
        {
            LogWarning($"Atlas '{atlasName}' not found and on-demand loading is disabled!");
            callback?.Invoke(null);
        }
    }

    private void LoadAtlasOnDemand(string atlasName, Action<SpriteAtlas> callback)
    {
        Log($"Loading atlas on-demand: {atlasName}");

        // The requested name is used directly as the Addressables key, so on-demand loading finds
        // only atlases whose address equals their name.
        var handle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasName);
        // The callback runs when the load completes, with the atlas on success or null on failure;
        // a successful result is also cached for later requests.
        handle.Completed += (op) =>
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                RegisterAtlas(op.Result);
                callback?.Invoke(op.Result);
                Log($"On-demand loaded atlas: {atlasName}");
            }
            else
            {
                LogError($"Failed to load atlas on-demand '{atlasName}': {op.OperationException}");
                callback?.Invoke(null);
            }
        };

        _atlasHandles.Add(handle);
    }

    private void OnAtlasRegistered(SpriteAtlas atlas)
    {
        if (atlas != null)
        {
            Log($"Atlas registered callback: {atlas.name}");
        }
    }

    /// <summary>
    /// Unsubscribing comes first, so no request is answered from a cache that is being emptied;
    /// resetting _isInitialized lets Initialize run again.
    /// </summary>
    private void CleanupAtlases()
    {
        // 콜백 해제
        SpriteAtlasManager.atlasRequested -= OnAtlasRequested;
        SpriteAtlasManager.atlasRegistered -= OnAtlasRegistered;

        // 모든 Addressables 핸들 해제
        foreach (var handle in _atlasHandles)
        {
            if (handle.IsValid())
            {
                Addressables.Release(handle);
            }
        }

        // _labelHandle keeps its default value until a label load runs, and a default handle is
        // not valid, so this release is skipped when labels were never used.
        if (_labelHandle.IsValid())
        {
            Addressables.Release(_labelHandle);
        }

        _atlasHandles.Clear();
        _loadedAtlases.Clear();
        _isInitialized = false;
        
        Log("SpriteAtlasManager cleaned up");
    }

    public bool IsAtlasLoaded(string atlasName)
    {
        return _loadedAtlases.ContainsKey(atlasName);
    }

    public SpriteAtlas GetAtlas(string atlasName)
    {
        _loadedAtlases.TryGetValue(atlasName, out var atlas);
        return atlas;
    }

    public List<string> GetLoadedAtlasNames()
    {
        // Returns a new list, so a caller that changes it does not alter the cache.
        return new List<string>(_loadedAtlases.Keys);
    }

    public string GetMemoryInfo()
    {
        long totalSize = 0;
        foreach (var atlas in _loadedAtlases.Values)
        {
            if (atlas != null)
            {
                totalSize += UnityEngine.Profiling.Profiler.GetRuntimeMemorySizeLong(atlas);
            }
        }
        // Integer division rounds down: 3,670,016 bytes gives 3 and is shown as 3MB, and anything
        // under 1,048,576 bytes shows as 0MB.
        return $"Loaded Atlases: {_loadedAtlases.Count}, Total Memory: {totalSize / 1024 / 1024}MB";
    }

    /// <summary>
    /// Log and LogWarning print only when _enableDebugLogs is set; LogError always prints.
    /// </summary>
    private void Log(string message)
    {
        if (_enableDebugLogs)
            Debug.Log($"[SpriteAtlasManager] {message}");
    }

    private void LogWarning(string message)
    {
        if (_enableDebugLogs)
            Debug.LogWarning($"[SpriteAtlasManager] {message}");
    }

    private void LogError(string message)
    {
        Debug.LogError($"[SpriteAtlasManager] {message}");
    }
}
