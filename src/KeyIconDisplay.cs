/*
 * Displays a single key or button icon on demand, for callers that pass a key name and a device
 * flag. The shared icon asset comes either from an Addressables load started in Start or from
 * SetIconData, and either path sets the initialized flag. ShowKeyIcon calls made before that wait
 * in per-frame coroutines and draw once the flag is set. The loaded handle is released in
 * OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class KeyIconDisplay : MonoBehaviour
{
    [Header("UI 요소")]
    [SerializeField] private Image iconImage;
    [SerializeField] private Image backgroundImage;
    
    [Header("설정")]
    [SerializeField] private float iconScale = 1.0f;
    /// <summary>
    /// When false, nothing is loaded and the component stays uninitialized until SetIconData is
    /// called.
    /// </summary>
    [SerializeField] private bool autoLoadIconData = true;
    
    private NoticeViewIconData iconData;
    private bool isInitialized = false;
    private AsyncOperationHandle<NoticeViewIconData> handle;
    
    void Start()
    {
        if (autoLoadIconData)
        {
            StartCoroutine(LoadIconDataAsync());
        }
    }
    
    private IEnumerator LoadIconDataAsync()
    {
        // Data passed to SetIconData before Start makes the Addressables load unnecessary.
        if (iconData != null)
        {
            isInitialized = true;
            yield break;
        }
        
        handle = Addressables.LoadAssetAsync<NoticeViewIconData>("NoticeViewIconData");
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            iconData = handle.Result;
            isInitialized = true;
        }
        else
        {
            Debug.LogError("[KeyIconDisplay] Failed to load NoticeViewIconData");
            Addressables.Release(handle);
        }
    }

    private void OnDestroy()
    {
        // A loaded asset is held until the icon is destroyed.
        if (handle.IsValid()) Addressables.Release(handle);
    }

    /// <summary>
    /// iconData를 직접 설정
    /// </summary>
    public void SetIconData(NoticeViewIconData data)
    {
        iconData = data;
        isInitialized = true;
    }

    /// <summary>
    /// Key 아이콘을 표시합니다
    /// </summary>
    public void ShowKeyIcon(string keyName, bool isGamepad)
    {
        if (!isInitialized)
        {
            StartCoroutine(ShowKeyIconWhenReady(keyName, isGamepad));
            return;
        }
        
        ShowKeyIconImmediate(keyName, isGamepad);
    }
    
    private IEnumerator ShowKeyIconWhenReady(string keyName, bool isGamepad)
    {
        // Checked once per frame; each waiting call keeps its own key name and device flag and
        // draws when the flag becomes true.
        while (!isInitialized)
        {
            yield return null;
        }
        
        ShowKeyIconImmediate(keyName, isGamepad);
    }
    
    private void ShowKeyIconImmediate(string keyName, bool isGamepad)
    {
        if (iconData == null || iconImage == null)
        {
            Debug.LogError($"[KeyIconDisplay] IconData or IconImage is null");
            return;
        }
        
        // 아이콘 가져오기
        Sprite icon = iconData.GetIcon(keyName, isGamepad);
        
        if (icon != null)
        {
            iconImage.sprite = icon;
            iconImage.enabled = true;
            // Native size is applied before the scale, so iconScale multiplies the sprite's own
            // pixel size rather than a size left from an earlier icon.
            iconImage.SetNativeSize();
            iconImage.rectTransform.localScale = Vector3.one * iconScale;
        }
        else
        {
            Debug.Log($"[KeyIconDisplay] Icon not found for key: {keyName}");
            iconImage.enabled = false;
        }
    }
    
    /// <summary>
    /// 아이콘을 숨깁니다
    /// </summary>
    public void Hide()
    {
        if (iconImage != null)
        {
            iconImage.enabled = false;
        }
    }
    
    /// <summary>
    /// 아이콘 크기를 설정합니다
    /// </summary>
    public void SetScale(float scale)
    {
        // Stored for icons shown later and applied to the current icon at once.
        iconScale = scale;
        if (iconImage != null)
        {
            iconImage.rectTransform.localScale = Vector3.one * iconScale;
        }
    }
}
