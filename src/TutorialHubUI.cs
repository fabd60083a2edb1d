/*
 * Loads notice prefabs through Addressables, shows them in the left, right or center panel, and
 * fades the whole UI in or out with DOTween. AddNoticeViewAsync is a coroutine. It loads the
 * prefab, creates an instance, tracks it in noticeViews or in the single center slot, and then
 * passes the instance to onComplete. Loaded handles are kept and are released only in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections;
using System;

public class TutorialHubUI : MonoBehaviour, IManagedUI
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private RectTransform rightPanel;
    [SerializeField] private RectTransform leftPanel;
    [SerializeField] private RectTransform centerPanel;

    private List<NoticeView> noticeViews = new();

    private NoticeView pannelText;
    private List<AsyncOperationHandle<GameObject>> loadedHandles = new();
    public IEnumerator AddNoticeViewAsync(NoticeConfig config, Action<NoticeView> onComplete = null)
    {
        // An anchorIndex of 2 means the center slot and uses a different prefab; 0 is the left
        // panel and 1 is the right panel.
        string addressableName = (config.anchorIndex == 2) ? "Tutorial_PanelView" : "TutorialHub_NoticeView";
        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>(addressableName);
        yield return handle;
        if (handle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError($"Failed to load NoticeView prefab: {addressableName}");
            Addressables.Release(handle);
            yield break;
        }
        NoticeView prefabView = handle.Result.GetComponent<NoticeView>();
        if (prefabView == null)
        {
            Debug.LogError($"{addressableName} does not have NoticeView component!");
            Addressables.Release(handle);
            yield break;
        }
        NoticeView instance = null;
        if (config.anchorIndex == 2)
        {
            // Center
            pannelText?.Close();
            // Only one center view exists at a time, so the previous one is closed before the new
            // one replaces it in pannelText.
            pannelText = Instantiate(prefabView, centerPanel);
            pannelText.Init(config);
            instance = pannelText;
            Canvas.ForceUpdateCanvases();
        }
        else
        {
            if (config.replacePrevious)
            {
                // Any anchorIndex other than 0 clears the right panel here. The loop runs backward
                // so the indices stay valid while RemoveAt shrinks the list.
                RectTransform targetParent = (config.anchorIndex == 0) ? leftPanel : rightPanel;
                for (int i = noticeViews.Count - 1; i >= 0; i--)
                {
                    var nv = noticeViews[i];
                    if (nv == null) continue;
                    if (nv.transform.parent == targetParent)
                    {
                        nv.Close();
                        noticeViews.RemoveAt(i);
                    }
                }
            }
            // The view is created under centerPanel and moved afterwards. An anchorIndex other
            // than 0, 1 or 2 leaves it in the center panel, but it is still tracked in
            // noticeViews.
            var noticeView = Instantiate(prefabView, centerPanel);
            noticeView.Init(config);
            Canvas.ForceUpdateCanvases();
            // Closing the view removes it from the list and destroys its GameObject.
            noticeView.OnClosed = () =>
            {
                noticeViews.Remove(noticeView);
                Destroy(noticeView.gameObject);
            };
            if (config.anchorIndex == 0)
                noticeView.transform.SetParent(leftPanel, false);
            else if (config.anchorIndex == 1)
                noticeView.transform.SetParent(rightPanel, false);
            noticeViews.Add(noticeView);
            instance = noticeView;
        }
        // The prefab handle is kept until this UI is destroyed; onComplete is not called on any
        // failure path.
        loadedHandles.Add(handle);
        onComplete?.Invoke(instance);
        yield break;
    }

    public void CleanUp()
	{
        foreach (var notice in noticeViews)
            notice.Close();
        pannelText?.Close();
	}

    public void Show()
    {
        canvasGroup.DOFade(1, 0.5f);
    }

    public void Hide()
    {
        CleanUp();
        canvasGroup.DOFade(0, 0.5f);
    }

    private void OnDestroy()
    {
        foreach (var h in loadedHandles)
            Addressables.Release(h);
        loadedHandles.Clear();
    }
}
