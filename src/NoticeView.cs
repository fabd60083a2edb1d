/*
 * Builds an on-screen notice from a config string that mixes plain text with {Image:name} and
 * {Key:action} tokens, and turns each piece into NoticeViewItem instances under this object. Init
 * fills localized text from the Notice table and starts a coroutine that loads the item prefab and
 * the icon asset, splits the text, creates and fills items, forces layout, then fades in or
 * applies a stored darken state. A locale change, or a change of input device seen in FixedUpdate,
 * runs UpdateView. UpdateView stops any build in progress, destroys the items, releases both
 * handles and calls Init again with the stored config. Darken calls made during a build are held
 * and applied when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class NoticeView : MonoBehaviour
{
    [SerializeField] private CanvasGroup cg;
    [SerializeField] private Canvas root;
    [SerializeField] private ContentSizeFitter fitter;

    /// <summary>
    /// Every item created during a build, nested or not, so UpdateView can destroy all of them and
    /// the layout pass can rebuild each one.
    /// </summary>
    private readonly List<NoticeViewItem> noticeItems = new List<NoticeViewItem>();

    public Action OnClosed;
    
    /// <summary>
    /// Device in use when the current build started; FixedUpdate compares against it to detect a
    /// switch.
    /// </summary>
    private InputDeviceType currentDevice;
    private NoticeConfig currentConfig;
    /// <summary>
    /// False from the start of a rebuild until layout has finished; Darken applies its state
    /// directly only while this is true.
    /// </summary>
    private bool isItemsCreated = false;  // 아이템 생성 완료 플래그
    /// <summary>
    /// Null means no Darken call has come in; otherwise it holds the last darken state, applied
    /// again whenever building finishes.
    /// </summary>
    private bool? pendingDarkenState = null;  // Darken 호출 시점에 따른 대기 상태

    private void OnEnable()
    {
        LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
    }

    private void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLocalizedChanged;
    }
    
    private Coroutine runningCoroutine;
    private AsyncOperationHandle<GameObject> noticeItemHandle;
    private AsyncOperationHandle<NoticeViewIconData> iconHandle;
    
    private void FixedUpdate()
    {
        // ParseAndCreateItems records the new device in its first step, which runs inside
        // StartCoroutine before the first yield, so one switch causes one rebuild rather than one
        // per fixed step.
        if (Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType != currentDevice)
        {
            UpdateView();
        }
    }
    
    // Localization 변경 시 뷰 갱신
    private void OnLocalizedChanged(Locale locale)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        // Stopping the old build first keeps two coroutines from adding items to the same list.
        if(runningCoroutine != null)
        {
            StopCoroutine(runningCoroutine);
            runningCoroutine = null;
        }

        foreach (var item in noticeItems)
        {
            if(item != null)
                Destroy(item.gameObject);
        }
        noticeItems.Clear();
        // Handles are released only after the items that use their assets have been destroyed.
        ReleaseHandles();
        isItemsCreated = false;
        Init(currentConfig);
    }

    /// <summary>
    /// cfg.text and cfg.gamepadText are overwritten with localized strings whenever a key is set,
    /// so a rebuild after a locale change reads the new language.
    /// </summary>
    public void Init(NoticeConfig cfg)
    {
        // Localization 키가 있으면 텍스트 가져오기
        if (!string.IsNullOrEmpty(cfg.textLocKey))
        {
            cfg.text = LocalizationSettings.StringDatabase.GetLocalizedString(
                LocalizedUtil.GetTableTypeString(LocalizedTableType.Notice), 
                cfg.textLocKey
            );
        }
        
        if (!string.IsNullOrEmpty(cfg.gamepadTextLocKey))
        {
            cfg.gamepadText = LocalizationSettings.StringDatabase.GetLocalizedString(
                LocalizedUtil.GetTableTypeString(LocalizedTableType.Notice), 
                cfg.gamepadTextLocKey
            );
        }

        currentConfig = cfg;
        runningCoroutine = StartCoroutine(ParseAndCreateItems(cfg));
    }

    private IEnumerator ParseAndCreateItems(NoticeConfig cfg)
    {
        currentDevice = Singleton<GameManager>.Instance.InputManager.CurrentUsedDeviceType;
        
        // 부모 Canvas 유무에 따라 프리팹 선택
        string prefabAddress = root != null ? "NoticeItem" : "TutorialHub_NoticeViewItem";
        
        noticeItemHandle = Addressables.LoadAssetAsync<GameObject>(prefabAddress);
        yield return noticeItemHandle;

        // On either failure, each handle loaded so far is released and runningCoroutine cleared,
        // leaving no items and the view at its current alpha.
        if (noticeItemHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError("Failed to load NoticeItem prefab from Addressables");
            Addressables.Release(noticeItemHandle);
            runningCoroutine = null;
            yield break;
        }
        
        var noticeItemPrefab = noticeItemHandle.Result;
        var noticeItem = noticeItemPrefab.GetComponent<NoticeViewItem>();
        if (noticeItem == null)
        {
            Debug.LogError("NoticeItem prefab does not have NoticeViewItem component!");
            Addressables.Release(noticeItemHandle);
            runningCoroutine = null;
            yield break;
        }


        iconHandle = Addressables.LoadAssetAsync<NoticeViewIconData>("NoticeViewIconData");
        yield return iconHandle;

        if (iconHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError("Failed to load NoticeViewIconData: NoticeViewIconData");
            Addressables.Release(noticeItemHandle);
            Addressables.Release(iconHandle);
            runningCoroutine = null;
            yield break;
        }
        
        var iconData = iconHandle.Result;
        
        string targetText = cfg.text;
        bool isLocalized = !string.IsNullOrEmpty(cfg.textLocKey);
        
        // The gamepad variant is used only when a gamepad is active and the variant is non-empty;
        // isLocalized follows whichever text was chosen and later decides whether the dialogue
        // font is applied.
        if (currentDevice == InputDeviceType.Gamepad && !string.IsNullOrEmpty(cfg.gamepadText))
        {
            targetText = cfg.gamepadText;
            isLocalized = !string.IsNullOrEmpty(cfg.gamepadTextLocKey);
        }

        // Because the pattern has a capturing group, Regex.Split keeps the tokens in its result:
        // "Press {Key:Jump} to jump" gives "Press ", "{Key:Jump}", " to jump". The lazy .+? stops
        // at the first closing brace, so adjacent tokens stay separate.
        var textMeshStringBuilder = new System.Text.RegularExpressions.Regex("({.+?})");
        var texts = textMeshStringBuilder.Split(targetText);
        
        NoticeViewItem currentNoticeItem = null;

        foreach (var text in texts)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Only a piece that is exactly one braced token counts as a token; a braced token
                // starting with neither Image: nor Key: produces nothing.
                Match m = Regex.Match(text, "^{(.+?)}$");
                if (m.Success)
                {
                    string match = m.Groups[1].Value;
                    if (match.StartsWith("Image:"))
                    {
                        // Image 처리: iconData에 직접 SerializableDictionary로 저장되어 있음
                        var action = match.Substring("Image:".Length);
                        
                        // An item holds at most one icon and one text. A new item is made when
                        // none exists, when the current one has both, or when it already has an
                        // icon. If the current item has only an icon, the new one is nested inside
                        // it; otherwise it goes under the view.
                        if (currentNoticeItem == null || currentNoticeItem.IsPair || currentNoticeItem.IsSetIcon)
                        {
                            Transform parent = this.transform;
                            if (currentNoticeItem != null && !currentNoticeItem.IsPair)
                                parent = currentNoticeItem.transform;
                            currentNoticeItem = Instantiate(noticeItem, parent);
                            noticeItems.Add(currentNoticeItem);
                        }
                        
                        // iconData에서 직접 아이콘 찾기 (SerializableDictionary에 저장된 이름 그대로 사용)
                        currentNoticeItem.SetImageFromCommon(action, iconData);
                    }
                    else if (match.StartsWith("Key:"))
                    {
                        if (currentNoticeItem == null || currentNoticeItem.IsPair || currentNoticeItem.IsSetIcon)
                        {
                            Transform parent = this.transform;
                            if (currentNoticeItem != null && !currentNoticeItem.IsPair)
                                parent = currentNoticeItem.transform;
                            currentNoticeItem = Instantiate(noticeItem, parent);
                            noticeItems.Add(currentNoticeItem);
                        }
                        
                        var actionWithDirection = match.Substring("Key:".Length);
                        // Waits for the item's coroutine to finish before the next piece is
                        // handled.
                        yield return currentNoticeItem.SetKeyFromAction(actionWithDirection, iconData);
                    }
                }
                else
                {
                    // Each line break in plain text starts a fresh item directly under the view,
                    // so "A\nB" gives one item for A and a separate top-level one for B.
                    var lines = text.Split('\n');
                    for (int i = 0; i < lines.Length; i++)
                    {
                        var line = lines[i];
                        if (i > 0) // 줄바꿈
                        {
                            currentNoticeItem = Instantiate(noticeItem, this.transform);
                            noticeItems.Add(currentNoticeItem);
                        }

                        if (!string.IsNullOrEmpty(line))
                        {
                            // Trace for "Press {Key:Jump} to jump": "Press " creates item A under
                            // the view with text; the key token reuses A because it has no icon,
                            // which makes A a pair; " to jump" then creates item B nested inside
                            // A.
                            if (currentNoticeItem == null || currentNoticeItem.IsPair || currentNoticeItem.IsSetText)
                            {
                                Transform parent = currentNoticeItem != null && currentNoticeItem.IsPair
                                    ? currentNoticeItem.transform
                                    : this.transform;

                                currentNoticeItem = Instantiate(noticeItem, parent);
                                noticeItems.Add(currentNoticeItem);
                            }

                            // 일반 텍스트에도 폰트 적용 (localized 여부에 따라)
                            currentNoticeItem.SetNormalText(line, isLocalized);
                        }
                    }
                }
            }
        }
        
        // The handles stay loaded while the items use their assets; they are released when the items
        // are rebuilt or the view is destroyed.
        
        if (currentConfig.blockInput)
            cg.blocksRaycasts = true;

        if (root != null)
        {
            root.renderMode = RenderMode.WorldSpace;
            root.worldCamera = Camera.main;
        }

        // Waiting two frames gives the new items their first frames before layout is forced; the
        // rebuild then runs from each item up to this view and its size fitter.
        yield return null;
        yield return null;

        // 프리팹 인스턴스화 해제 후 레이아웃만 재구성 (폰트 변경 없이)
        foreach (var item in noticeItems)
        {
            if (item != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(item.RectTransform);
            }
        }
        
        // 모든 텍스트 위치 갱신
        Canvas.ForceUpdateCanvases();
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        
        if (fitter != null)
        {
            fitter.SetLayoutHorizontal();
            fitter.SetLayoutVertical();
        }
        
        Canvas.ForceUpdateCanvases();
        
        isItemsCreated = true;  // 아이템 생성 완료 플래그 설정
        
        // In Testing play mode the notice is built but kept invisible.
        if (Singleton<GameManager>.Instance.PlayMode == PlayMode.Testing)
        {
            Hide(true);
        }
        else
        {
            // Darken이 대기 중이었다면 그 상태로, 아니면 기본 Show
            if (pendingDarkenState.HasValue)
            {
                // The last Darken state, kept across rebuilds, replaces the default fade-in.
                ApplyDarkenToItems(pendingDarkenState.Value);
            }
            else
            {
                Show(false);
            }
        }
        
        runningCoroutine = null;
    }

    /// <summary>
    /// Gives every item the width of the widest one through its LayoutElement minimum width, after
    /// a canvas update so rect widths are current; with zero or one item nothing changes.
    /// </summary>
    private void AdjustWidths(List<NoticeViewItem> items)
    {
        if(items.Count <= 1)
            return;

        Canvas.ForceUpdateCanvases();

        float maxWidth = 0.0f;
        foreach (var item in items)
        {
            RectTransform rect = item.RectTransform;
            if (rect.rect.width > maxWidth)
            {
                maxWidth = rect.rect.width;
            }
        }
        
        foreach (var item in items)
        {
            item.LayoutElement.minWidth = maxWidth;
        }
    }
    
    /// <summary>
    /// Immediate sets alpha at once; otherwise alpha tweens to 1 over 0.2 seconds.
    /// </summary>
    public void Show(bool immediate = false)
    {
        if (immediate)
        {
            cg.alpha = 1.0f;    
            return;
        }
        cg.DOFade(1, 0.2f);
    }

    public void Hide(bool immediate = false)
    {
        if (immediate)
        {
            cg.alpha = 0.0f;
            return;
        }
        cg.DOFade(0, 0.2f);
    }
    
    private void OnDestroy()
    {
        ReleaseHandles();
    }

    private void ReleaseHandles()
    {
        if (noticeItemHandle.IsValid()) Addressables.Release(noticeItemHandle);
        if (iconHandle.IsValid()) Addressables.Release(iconHandle);
    }

    /// <summary>
    /// OnClosed runs only after the 0.2 second fade completes, just before the GameObject is
    /// destroyed; OnDestroy then releases the handles.
    /// </summary>
    public void Close()
    {
        cg.DOFade(0, 0.2f).OnComplete(() =>
        {
            OnClosed?.Invoke();
            Destroy(gameObject);
        });
    }

    /// <summary>
    /// Both branches store the state so a later rebuild applies it again; undarkening stores false
    /// rather than clearing it, so once Darken has been called, rebuilds no longer fade in.
    /// </summary>
    public void Darken(bool darken)
    {
        // 아이템 생성 완료 대기
        if (!isItemsCreated)
        {
            // 아직 생성 중이면 상태를 저장하고 나중에 적용
            pendingDarkenState = darken;
            return;
        }
        
        // 즉시 적용
        pendingDarkenState = darken;
        ApplyDarkenToItems(darken);
    }
    
    private void ApplyDarkenToItems(bool darken)
    {
        // Darkened means alpha 0.2 with raycasts off, so the notice stops catching pointer input;
        // undarkened restores full alpha and turns raycasts on whatever the config's blockInput
        // says.
        if (!darken)
        {
            cg.alpha = 1;
            cg.blocksRaycasts = true;
            return;
        }
        cg.alpha = 0.2f;
        cg.blocksRaycasts = false;
    }
}
