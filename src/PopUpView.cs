/*
 * Runs a modal pop-up that shows one or more pages, each with a title, a description, an optional
 * image or looping video and a list of inline text and icon items, plus page dots and left/right
 * buttons. Show resets the state, wires the buttons through the nested ButtonPresenter, builds the
 * page dots, subscribes to locale changes and runs ShowPage for page 0 before fading the view in.
 * The first show, navigation and device-type changes all fill the view through ShowPage, and the
 * isRefreshingPage flag keeps input and further refreshes out while a page is being built.
 * Addressable handles for the icon data, the item prefab and the video clip are kept across pages
 * and released together in Close. On a multi-page pop-up, HandleCancel refuses to close until the
 * last page has been shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Video;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class PopUpView : MonoBehaviour, IInputControllableUI, IManagedUI
{
    [SerializeField] private CanvasGroup canvasGroup;

    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text descriptionText;
    [SerializeField] private RectTransform itemHolderRect;
    [SerializeField] private Image contentImage;
    /// <summary>
    /// Hidden at each Show and faded in the first time ShowPage reaches the last page; navigation
    /// only moves one page at a time, so this happens after every page has been passed.
    /// </summary>
    [SerializeField] private CanvasGroup buttonCanvasGroup;

    [Header("Video Support")]
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private RawImage videoRawImage;
    /// <summary>
    /// LoadAndPlayVideo points the VideoPlayer at this texture and shows it through videoRawImage.
    /// </summary>
    [SerializeField] private RenderTexture videoRenderTexture;

    [Header("Multi-Page Support")]
    [SerializeField] private SelectableUI leftBtn;
    [SerializeField] private SelectableUI rightBtn;
    [SerializeField] private RectTransform pageInfoContainer;
    [SerializeField] private GameObject pageIndicatorPrefab;
    [SerializeField] private Color activePageColor = Color.yellow;
    /// <summary>
    /// UpdatePageIndicators paints the dot at currentPageIndex with activePageColor and every other
    /// dot with inactivePageColor.
    /// </summary>
    [SerializeField] private Color inactivePageColor = Color.gray;

    /// <summary>
    /// Holds every NoticeViewItem the parsers instantiate, in creation order, including items
    /// nested under other items; each page change destroys them all and clears the list.
    /// </summary>
    private readonly List<NoticeViewItem> itemList = new();
    
    /// <summary>
    /// Hold the localization keys of the current page's title and description; OnLocalizedChanged
    /// only rewrites a text whose data has a non-empty Key.
    /// </summary>
    private LocalizedData titleLocalizedData = new LocalizedData();
    private LocalizedData descriptionLocalizedData = new LocalizedData();
    
    /// <summary>
    /// Not null after Show, which replaces a null pages list with an empty one.
    /// </summary>
    private List<PopUpPageData> pages = new List<PopUpPageData>();
    private GameObject instiantiatedContent;
    /// <summary>
    /// Read by ShowPage for the last-page check, and by UpdatePageIndicators and
    /// UpdateButtonStates, so it must be set before ShowPage runs.
    /// </summary>
    private int currentPageIndex = 0; // index
    /// <summary>
    /// Set once the last page has been shown; HandleCancel depends on it, and it stops the button
    /// fade from replaying when the user comes back to the last page.
    /// </summary>
    private bool hasViewedLastPage = false;
    private readonly List<Image> pageIndicators = new List<Image>();
    private float lastNavigateTime = 0f;
    /// <summary>
    /// HandleNavigate ignores stick input that comes less than 0.2 seconds of unscaled time after
    /// its last page-move request.
    /// </summary>
    private const float navigateCooldown = 0.2f;
    private ButtonPresenter buttonPresenter;

    /// <summary>
    /// The device type seen at the last check; Update compares the input manager's current type
    /// against it and redraws the page when the two differ.
    /// </summary>
    private InputDeviceType currentDeviceType;

    // [IInputControllableUI 구현]
    public IInputControllableUI LinkedUI { get; set; }
    private bool isActive = false;
    
    // Flag to prevent input handling while page is being refreshed
    private bool isRefreshingPage = false;
    
    // Reference to the currently running ShowPage coroutine to avoid starting duplicates
    private Coroutine runningPageRoutine = null;
    
    // Track currently loaded video key to avoid unnecessary reloads
    private string currentLoadedVideoKey = null;
    
    // Cache loaded resources to avoid duplicate loading
    private AsyncOperationHandle<GameObject>? cachedPrefabHandle = null;
    /// <summary>
    /// Nullable so that "not loaded yet" can be told apart from a loaded handle; ShowPage also
    /// reloads when a held handle is no longer valid.
    /// </summary>
    private AsyncOperationHandle<NoticeViewIconData>? cachedIconHandle = null;
    private NoticeViewItem cachedItemPrefab = null;
    private NoticeViewIconData cachedIconData = null;
    private AsyncOperationHandle<VideoClip>? cachedVideoHandle = null;
    
    // Item animation settings
    private const float itemFadeInDuration = 0.3f;

    /// <summary>
    /// Seeds the device type so that Update starts a refresh only after the device has actually
    /// changed.
    /// </summary>
    private void Awake()
    {
        currentDeviceType = GameManager.Instance.InputManager.CurrentUsedDeviceType;
    }

    /// <summary>
    /// Disabling the object while the pop-up is open runs the full Close, so the cached handles are
    /// released and the locale handler is removed.
    /// </summary>
    private void OnDisable()
    {
        Debug.Log("OnDisable");
        if (isActive)
        {
            Close();
        }
    }
    
    /// <summary>
    /// A coroutine; the caller must run it to the end for the first page to appear. The view fades
    /// in only after page 0 has loaded, which can include loading the icon data and the prefab and
    /// preparing a video.
    /// </summary>
    public IEnumerator Show(PopUpConfig popUpConfig)
    {
        currentPageIndex = 0;
        hasViewedLastPage = false;
        pages = popUpConfig.pages ?? new List<PopUpPageData>();
        isActive = true;
        currentLoadedVideoKey = null; // Reset cached video on new popup

        if (buttonCanvasGroup != null)
        {
            // Stops any fade left running from a previous show, so the alpha stays at 0 until
            // ShowPage reaches the last page.
            buttonCanvasGroup.DOKill();
            buttonCanvasGroup.alpha = 0f;
        }
        if (buttonPresenter == null) buttonPresenter = new ButtonPresenter(this);
        if (leftBtn != null)
        {
            // ButtonPresenter switches on these keys to route clicks to the left and right
            // handlers.
            leftBtn.Key = "LeftBtn";
            buttonPresenter.AddView(leftBtn);
        }
        if (rightBtn != null)
        {
            rightBtn.Key = "RightBtn";
            buttonPresenter.AddView(rightBtn);
        }
        
        // Create page indicators
        CreatePageIndicators();
        
        // Removed again in Close; while it is subscribed, a language change re-applies the
        // localized title and description.
        LocalizationSettings.SelectedLocaleChanged += OnLocalizedChanged;
        
        // Show first page (with blocking flag)
        isRefreshingPage = true;
        Singleton<FmodSfxPool>.Instance.PlaySound("ShowPopup", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.UI);
        // isRefreshingPage stays true across this wait, so Update and NavigateToPage do nothing
        // until page 0 is built.
        yield return ShowPage(0);
        isRefreshingPage = false;
        
        canvasGroup.DOFade(1, 0.2f);
    }
    
    /// <summary>
    /// Fills the view for pageIndex in this order: texts, indicators, buttons, media, items, and on
    /// the last page the button fade. An index out of range or a failed asset load ends it early
    /// and leaves the rest of the view as it was.
    /// </summary>
    private IEnumerator ShowPage(int pageIndex)
    {
        if (pages == null || pages.Count == 0 || pageIndex < 0 || pageIndex >= pages.Count)
        {
            Debug.LogWarning($"Invalid page index: {pageIndex}");
            yield break;
        }
        
        PopUpPageData page = pages[pageIndex];
        
        // Localized Title Setup
        if (!string.IsNullOrEmpty(page.titleLocKey))
        {
            // A later page with a plain title replaces this data, so OnLocalizedChanged does not
            // write the earlier localized title over page.title.
            titleLocalizedData.SetTableType(LocalizedTableType.Notice);
            titleLocalizedData.SetKey(page.titleLocKey);
        }
        else
        {
            titleLocalizedData = new LocalizedData();
            titleText.text = page.title;
        }

        // Localized Description Setup
        if (!string.IsNullOrEmpty(page.descriptionLocKey))
        {
            descriptionLocalizedData.SetTableType(LocalizedTableType.Notice);
            descriptionLocalizedData.SetKey(page.descriptionLocKey);
        }
        else
        {
            descriptionLocalizedData = new LocalizedData();
            descriptionText.text = page.description;
        }
        
        // Applies the localized strings now instead of waiting for a locale change; passing null
        // works because the handler does not use its argument.
        OnLocalizedChanged(null);
        
        // Update page indicators
        UpdatePageIndicators();
        
        // Update navigation buttons
        UpdateButtonStates();

        // Use cached icon data or load if needed
        if (!cachedIconHandle.HasValue || !cachedIconHandle.Value.IsValid())
        {
            // Loaded once and reused by later pages; on failure the handle is released and
            // cleared, so the next ShowPage tries the load again.
            cachedIconHandle = Addressables.LoadAssetAsync<NoticeViewIconData>("NoticeViewIconData");
            yield return cachedIconHandle.Value;

            if (cachedIconHandle.Value.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("Failed to load NoticeViewIconData: NoticeViewIconData");
                Addressables.Release(cachedIconHandle.Value);
                cachedIconHandle = null;
                yield break;
            }
            cachedIconData = cachedIconHandle.Value.Result;
        }

        // Use cached prefab or load if needed
        if (!cachedPrefabHandle.HasValue || !cachedPrefabHandle.Value.IsValid())
        {
            cachedPrefabHandle = Addressables.LoadAssetAsync<GameObject>("TutorialHub_NoticeViewItem");
            yield return cachedPrefabHandle.Value;

            if (cachedPrefabHandle.Value.Status != AsyncOperationStatus.Succeeded)
            {
                Debug.LogError("Failed to load NoticeItem prefab from Addressables");
                Addressables.Release(cachedPrefabHandle.Value);
                cachedPrefabHandle = null;
                yield break;
            }
            GameObject prefab = cachedPrefabHandle.Value.Result;
            cachedItemPrefab = prefab.GetComponent<NoticeViewItem>();
        }

        // Covers a prefab that loaded but has no NoticeViewItem component; the page then stops
        // before it touches the media or the items.
        if (cachedItemPrefab == null)
        {
            Debug.LogError("NoticeItem prefab does not have NoticeViewItem component!");
            yield break;
        }

        // Platform-specific content handling
        string contentID = page.GetContentIDForDevice(GameManager.Instance.InputManager.CurrentUsedDeviceType);
        
        // Check if content is a video key using format: {Video:KeyName}
        string videoKey = ParseVideoKey(contentID);
        // A content ID of "{Video:Intro}" gives the key "Intro"; any other form gives null, so
        // isVideo is false.
        bool isVideo = !string.IsNullOrEmpty(videoKey);
        
        // Check if content is a common icon key
        bool isCommonIcon = !string.IsNullOrEmpty(contentID);

        // Three cases: a video key; any other non-empty content ID, which is looked up in
        // commonIconDictionary; or no content. Each case turns off the display it does not use,
        // and the two non-video cases stop playback and forget the loaded key.
        if (isVideo)
        {
            // Video playback - only reload if video key changed
            if (videoKey != currentLoadedVideoKey)
            {
                // Stop current video if playing different video
                if (videoPlayer != null && videoPlayer.isPlaying)
                {
                    videoPlayer.Stop();
                }
                
                if (videoRawImage != null)
                {
                     // The image starts black, and LoadAndPlayVideo tints it to white once
                     // playback has begun, which fades the video in from black.
                     videoRawImage.color = Color.black;
                     videoRawImage.enabled = true;
                }
                if (contentImage != null)
                {
                    contentImage.enabled = false;
                }
                
                // Load and play new video
                currentLoadedVideoKey = videoKey;
                // The key is recorded before the load starts, so later pages with the same key
                // take the reuse branch below.
                yield return LoadAndPlayVideo(videoKey);
            }
            else
            {
               
                if (videoRawImage != null)
                {
                    videoRawImage.enabled = true;
                    // Set to white here so a reused video is fully visible even if it was left
                    // tinted.
                    if (videoRawImage.color != Color.white)
                    {
                         videoRawImage.color = Color.white;
                    }
                }
                if (contentImage != null)
                {
                    contentImage.enabled = false;
                }
                // Video already playing, no need to reload
            }
        }
        else if (isCommonIcon)
        {
            // Static Image (Common Icon Key only)
            if (cachedIconData.commonIconDictionary.TryGetValue(contentID, out Sprite sprite))
            {
                contentImage.sprite = sprite;
                contentImage.enabled = true;
            }
            else
            {
                // A key missing from commonIconDictionary hides the image instead of leaving the
                // previous page's sprite on screen.
                contentImage.enabled = false;
            }
            
            // Hide video player
            if (videoRawImage != null)
            {
                videoRawImage.enabled = false;
            }
            if (videoPlayer != null && videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }
            currentLoadedVideoKey = null;
        }
        else
        {
            // Direct text or other content - no image
            if (contentImage != null)
            {
                contentImage.enabled = false;
            }
            if (videoRawImage != null)
            {
                videoRawImage.enabled = false;
            }
            if (videoPlayer != null && videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }
            currentLoadedVideoKey = null;
        }

        // Platform-specific items handling
        List<string> currentItems = page.GetItemsForDevice(GameManager.Instance.InputManager.CurrentUsedDeviceType);
        // The item texts and their localization keys are parallel lists matched by index.
        List<string> currentItemsLocKeys = page.GetItemsLocKeysForDevice(GameManager.Instance.InputManager.CurrentUsedDeviceType);
        
        if (currentItems != null && currentItems.Count > 0)
        {
            // Waits for the items to be created and faded in, so the last-page step below runs
            // only after the item fade has finished.
            yield return CreateItemsFromList(currentItems, currentItemsLocKeys, cachedItemPrefab, cachedIconData);
        }
        else
        {
            // Clear items if current device has no items
            foreach (var item in itemList)
            {
                if (item != null)
                {
                    Destroy(item.gameObject);
                }
            }
            itemList.Clear();
            // With no items for this device, the holder is set back to full alpha in case an
            // earlier fade was stopped partway.
            CanvasGroup holderCanvasGroup = itemHolderRect.GetComponent<CanvasGroup>();
            if (holderCanvasGroup != null)
            {
                holderCanvasGroup.alpha = 1f;
            }
        }
        
        // Uses currentPageIndex rather than pageIndex; every caller sets it to the page being
        // shown first. With 3 pages, reaching index 2 fades the buttons in once and sets the flag
        // that HandleCancel needs before it lets the pop-up close.
        if (currentPageIndex == pages.Count - 1)
        {
            if (!hasViewedLastPage && buttonCanvasGroup != null)
            {
                buttonCanvasGroup.DOFade(1, 0.5f);
            }
            hasViewedLastPage = true;
        }
        
        // Cleared when the coroutine completes normally, so the next navigation has nothing to
        // stop.
        runningPageRoutine = null;
    }
    
    // Sync version - content is already loaded in ShowPage, just create items
    private IEnumerator CreateItemsFromList(List<string> items, List<string> itemsLocKeys, NoticeViewItem itemPrefab, NoticeViewIconData iconData)
    {
        // Clear existing items
        foreach (var item in itemList)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        itemList.Clear();

        // Hide item holder during creation
        CanvasGroup holderCanvasGroup = itemHolderRect.GetComponent<CanvasGroup>();
        if (holderCanvasGroup == null)
        {
            holderCanvasGroup = itemHolderRect.gameObject.AddComponent<CanvasGroup>();
        }
        holderCanvasGroup.alpha = 0f;

        // Track items created in this batch
        List<NoticeViewItem> createdItems = new List<NoticeViewItem>();
        // itemList was cleared just above, so this is 0 and the loop below collects every item of
        // this batch.
        int startIndex = itemList.Count;

        // Create new items (synchronous - icons already loaded)
        for (int i = 0; i < items.Count; i++)
        {
            string itemText = items[i];
            // Blank entries are skipped before the localization key is checked, so a blank text
            // drops its item even when a key is given.
            if (string.IsNullOrEmpty(itemText))
            {
                continue;
            }
            
            // A localization key at the same index replaces the plain text; an empty key, or an
            // index past the end of itemsLocKeys, leaves the text as it is.
            if (itemsLocKeys != null && i < itemsLocKeys.Count && !string.IsNullOrEmpty(itemsLocKeys[i]))
            {
                LocalizedData locData = new LocalizedData();
                locData.SetTableType(LocalizedTableType.Notice);
                locData.SetKey(itemsLocKeys[i]);
                itemText = locData.LocalizedText;
            }

            ParseAndCreateItemFromTextSync(itemText, itemPrefab, iconData);
        }
        
        // Collect created items for animation
        for (int i = startIndex; i < itemList.Count; i++)
        {
            if (itemList[i] != null)
            {
                createdItems.Add(itemList[i]);
            }
        }

        // The canvases are updated and the layout rebuilt over two frames so that nested items
        // have their final sizes before the holder becomes visible.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemHolderRect);
        yield return null;
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemHolderRect);
        yield return null;

        // Fade in all items together
        float elapsed = 0f;
        // The fade uses unscaled time so it still runs when Time.timeScale is 0. At 60 fps each
        // frame adds about 0.017 seconds, so the 0.3-second fade takes about 18 frames.
        while (elapsed < itemFadeInDuration)
        {
            elapsed += Time.unscaledDeltaTime;
            float progress = Mathf.Clamp01(elapsed / itemFadeInDuration);
            
            holderCanvasGroup.alpha = progress;

            yield return null;
        }
        
        // Sets the alpha to exactly 1, since the last step of the loop can stop just short of it.
        holderCanvasGroup.alpha = 1f;
    }
    
    // Synchronous version for parsing text during page display
    private void ParseAndCreateItemFromTextSync(string text, NoticeViewItem itemPrefab, NoticeViewIconData iconData)
    {
        // The pattern has a capture group, so the tags are kept in the result: "Press {Key:Jump}
        // to jump" gives "Press ", "{Key:Jump}" and " to jump". Empty pieces appear when the text
        // starts or ends with a tag. The lazy .+? ends each tag at its first closing brace.
        string[] tokens = Regex.Split(text, "({.+?})");
        NoticeViewItem currentItem = null;
        
        foreach (var token in tokens)
        {
            if (string.IsNullOrEmpty(token)) continue;

            // Only a token that is a whole {...} tag takes this branch; a tag name other than
            // Image: or Key: adds nothing.
            Match match = Regex.Match(token, @"^{(.+?)}$");
            if (match.Success)
            {
                string tag = match.Groups[1].Value;
                if (tag.StartsWith("Image:"))
                {
                    string iconKey = tag.Substring("Image:".Length);
                    // A new item is made when there is none, when the current item IsPair, or when
                    // it already has an icon. In the last case the new item is nested under the
                    // current one; otherwise it goes under itemHolderRect.
                    if (currentItem == null || currentItem.IsPair || currentItem.IsSetIcon)
                    {
                        Transform parent = itemHolderRect;
                        if (currentItem != null && !currentItem.IsPair) parent = currentItem.transform;
                        currentItem = Instantiate(itemPrefab, parent);
                        itemList.Add(currentItem);
                    }
                    currentItem.SetImageFromCommon(iconKey, iconData);
                }
                else if (tag.StartsWith("Key:"))
                {
                    if (currentItem == null || currentItem.IsPair || currentItem.IsSetIcon)
                    {
                        Transform parent = itemHolderRect;
                        if (currentItem != null && !currentItem.IsPair) parent = currentItem.transform;
                        currentItem = Instantiate(itemPrefab, parent);
                        itemList.Add(currentItem);
                    }
                    string actionName = tag.Substring("Key:".Length);
                    // A Key tag is resolved through the current input bindings in
                    // SetKeyFromActionSync rather than through a fixed icon.
                    SetKeyFromActionSync(currentItem, actionName, iconData);
                }
            }
            else
            {
                // Every line after the first in a text piece starts a fresh item under
                // itemHolderRect, even an empty line, which then stays without text.
                string[] lines = token.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (i > 0)
                    {
                        currentItem = Instantiate(itemPrefab, itemHolderRect);
                        itemList.Add(currentItem);
                    }

                    if (!string.IsNullOrEmpty(line))
                    {
                        // The text goes into the current item unless there is none, it IsPair or
                        // it already has text. The new item is nested under a pair; otherwise it
                        // goes under itemHolderRect.
                        if (currentItem == null || currentItem.IsPair || currentItem.IsSetText)
                        {
                            Transform parent = (currentItem != null && currentItem.IsPair) ? currentItem.transform : itemHolderRect;
                            currentItem = Instantiate(itemPrefab, parent);
                            itemList.Add(currentItem);
                        }
                        currentItem.SetNormalText(line);
                    }
                }
            }
        }
    }
    
    // Synchronous key setting - no async icon loading
    private void SetKeyFromActionSync(NoticeViewItem item, string actionName, NoticeViewIconData iconData)
    {
        // Works out which binding to show for a tag body such as "KB_Jump:Keyboard": the part
        // after the colon becomes the binding group "Keyboard", the KB_ prefix is dropped to leave
        // "Jump", and the prefix for the current device is put back.
        bool isGamepad = GameManager.Instance.InputManager.CurrentUsedDeviceType == InputDeviceType.Gamepad;
        string actionKey = actionName;
        string bindingGroup = null;

        if (actionName.Contains(":"))
        {
            // Only the first two colon-separated parts are used, so "Jump:Keyboard:Alt" gives the
            // action Jump and the group Keyboard.
            string[] parts = actionName.Split(':');
            actionKey = parts[0];
            bindingGroup = parts.Length > 1 ? parts[1] : null;
        }

        if (actionKey.StartsWith("KB_") || actionKey.StartsWith("GP_") || actionKey.StartsWith("MS_"))
        {
            actionKey = actionKey.Substring(3);
        }

        string targetKey = null;
        // A gamepad always uses GP_. On keyboard, KB_ is tried first, and MS_ is used when the
        // keyboard binding shows as empty or "-".
        if (isGamepad)
        {
            targetKey = "GP_" + actionKey;
        }
        else
        {
            targetKey = "KB_" + actionKey;
            string keyboardDisplayString = GameManager.Instance.InputManager.GetBindingDisplayString(targetKey, isGamepad, 0, bindingGroup);
            if (string.IsNullOrEmpty(keyboardDisplayString) || keyboardDisplayString == "-")
            {
                targetKey = "MS_" + actionKey;
            }
        }

        // Get binding display string
        string bindingDisplayString = GameManager.Instance.InputManager.GetBindingDisplayString(targetKey, isGamepad, 0, bindingGroup);
        // When no binding text is found, the raw tag body, with any prefix and group still in it,
        // becomes the icon lookup key.
        if (string.IsNullOrEmpty(bindingDisplayString) || bindingDisplayString == "-")
        {
            bindingDisplayString = actionName;
        }
        
        // A found sprite shows the key box and sets IsSetIcon, which makes the parser start a new
        // item at the next tag. Without a sprite, the key box is hidden and IsSetIcon is cleared.
        Sprite sprite = iconData.GetIcon(bindingDisplayString, isGamepad);
        if (sprite != null)
        {
            item.IsSetIcon = true;
            item.KeyBox.gameObject.SetActive(true);
            item.KeyBox.SetIcon(sprite);
            item.SetBlank(0);
        }
        else
        {
            item.IsSetIcon = false;
            item.KeyBox.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A coroutine form of ParseAndCreateItemFromTextSync that groups items the same way, except
    /// that Key tags run the item's own SetKeyFromAction coroutine and the parser waits one more
    /// frame after each of them.
    /// </summary>
    private IEnumerator ParseAndCreateItemFromText(string text, NoticeViewItem itemPrefab, NoticeViewIconData iconData)
    {
        string[] tokens = Regex.Split(text, "({.+?})");
        NoticeViewItem currentItem = null;
        foreach (var token in tokens)
        {
            if (string.IsNullOrEmpty(token)) continue;

            Match match = Regex.Match(token, @"^{(.+?)}$");
            if (match.Success)
            {
                string tag = match.Groups[1].Value;
                if (tag.StartsWith("Image:"))
                {
                    string iconKey = tag.Substring("Image:".Length);
                    if (currentItem == null || currentItem.IsPair || currentItem.IsSetIcon)
                    {
                        Transform parent = itemHolderRect;
                        if (currentItem != null && !currentItem.IsPair) parent = currentItem.transform;
                        currentItem = Instantiate(itemPrefab, parent);
                        itemList.Add(currentItem);
                    }
                    currentItem.SetImageFromCommon(iconKey, iconData);
                }
                else if (tag.StartsWith("Key:"))
                {
                    if (currentItem == null || currentItem.IsPair || currentItem.IsSetIcon)
                    {
                        Transform parent = itemHolderRect;
                        if (currentItem != null && !currentItem.IsPair) parent = currentItem.transform;
                        currentItem = Instantiate(itemPrefab, parent);
                        itemList.Add(currentItem);
                    }
                    string actionName = tag.Substring("Key:".Length);
                    yield return StartCoroutine(currentItem.SetKeyFromAction(actionName, iconData));
                    yield return null;
                }
            }
            else
            {
                string[] lines = token.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (i > 0)
                    {
                        currentItem = Instantiate(itemPrefab, itemHolderRect);
                        itemList.Add(currentItem);
                    }

                    if (!string.IsNullOrEmpty(line))
                    {
                        if (currentItem == null || currentItem.IsPair || currentItem.IsSetText)
                        {
                            Transform parent = (currentItem != null && currentItem.IsPair) ? currentItem.transform : itemHolderRect;
                            currentItem = Instantiate(itemPrefab, parent);
                            itemList.Add(currentItem);
                        }
                        currentItem.SetNormalText(line);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls the device type each frame while the pop-up is open. During a refresh it returns
    /// before comparing, and the stored type is left unchanged, so a switch made in the meantime is
    /// still noticed once the refresh ends.
    /// </summary>
    void Update()
    {
        if (!isActive || isRefreshingPage)
        {
            return;
        }
        
        InputDeviceType currentDeviceType = GameManager.Instance.InputManager.CurrentUsedDeviceType;
        if (currentDeviceType != this.currentDeviceType)
        {
            this.currentDeviceType = currentDeviceType;
            StartCoroutine(RefreshCurrentPage());
        }
    }
    
    /// <summary>
    /// Refreshes the current page when device type changes
    /// </summary>
    private IEnumerator RefreshCurrentPage()
    {
        if (isRefreshingPage) yield break;
        
        isRefreshingPage = true;
        
        // Stop any running ShowPage coroutine before starting a new one
        if (runningPageRoutine != null)
        {
            StopCoroutine(runningPageRoutine);
        }
        
        // Redraws the same page index so the content, items and key icons are chosen for the new
        // device; a video with the same key keeps playing.
        runningPageRoutine = StartCoroutine(ShowPage(currentPageIndex));
        yield return runningPageRoutine;
        
        isRefreshingPage = false;
    }

    public void Show()
    {
    }
    /// <summary>
    /// Only fades the canvas out; the state, handles and subscriptions stay as they are until
    /// Close.
    /// </summary>
    public void Hide()
    {
        canvasGroup.DOFade(0, 0.2f);
    }
    /// <summary>
    /// Undoes what Show and ShowPage set up: it stops the video, unhooks the buttons, destroys the
    /// page dots, unsubscribes from locale changes and releases the three cached handles. It also
    /// publishes a Cancel input event and asks the UI manager to remove this object by its name.
    /// </summary>
    public void Close()
    {
        // Cleared first, so an OnDisable raised during this call does not enter Close a second
        // time.
        isActive = false;
        isRefreshingPage = false;
        
        if (videoPlayer != null && videoPlayer.isPlaying)
        {
            videoPlayer.Stop();
        }
        
        if (buttonPresenter != null)
        {
            if (leftBtn != null) buttonPresenter.RemoveView(leftBtn);
            if (rightBtn != null) buttonPresenter.RemoveView(rightBtn);
        }
        
        foreach (var indicator in pageIndicators)
        {
            if (indicator != null) Destroy(indicator.gameObject);
        }
        pageIndicators.Clear();

        GameManager.Instance.EventBusManager.Publish(new InputEvent("Cancel"));
        GameManager.Instance.UIManager.RemoveUI(gameObject.name);
        
        LocalizationSettings.SelectedLocaleChanged -= OnLocalizedChanged;
        
        // Release cached resources
        if (cachedPrefabHandle.HasValue)
        {
            Addressables.Release(cachedPrefabHandle.Value);
        }
        cachedPrefabHandle = null;
        cachedItemPrefab = null;
        
        if (cachedIconHandle.HasValue)
        {
            Addressables.Release(cachedIconHandle.Value);
        }
        cachedIconHandle = null;
        cachedIconData = null;

        if (cachedVideoHandle.HasValue)
        {
            // The clip is taken off the player before its handle is released.
            if (videoPlayer != null) videoPlayer.clip = null;
            Addressables.Release(cachedVideoHandle.Value);
        }
        cachedVideoHandle = null;
        currentLoadedVideoKey = null;
    }

    /// <summary>
    /// Only reactivates the object; it does not run Show again.
    /// </summary>
    public void TakeFocus()
    {
        gameObject.SetActive(true);
    }
    public void ReleaseFocus()
    {
        Close();
    }
    public bool IsFocused()
    {
        return false;
    }

    /// <summary>
    /// Drops out-of-range, same-page and mid-refresh requests. Otherwise it sets currentPageIndex
    /// and isRefreshingPage before starting, so further input is ignored until ShowPageWithFlag
    /// clears the flag.
    /// </summary>
    private void NavigateToPage(int targetPageIndex)
    {
        if (targetPageIndex < 0 || targetPageIndex >= pages.Count || targetPageIndex == currentPageIndex || isRefreshingPage)
            return;
        
        currentPageIndex = targetPageIndex;
        isRefreshingPage = true;
        StartCoroutine(ShowPageWithFlag(currentPageIndex));
    }
    
    private IEnumerator ShowPageWithFlag(int pageIndex)
    {
        // Stop any running ShowPage coroutine before starting a new one
        if (runningPageRoutine != null)
        {
            StopCoroutine(runningPageRoutine);
        }
        
        runningPageRoutine = StartCoroutine(ShowPage(pageIndex));
        yield return runningPageRoutine;
        // The flag is cleared only after the page coroutine has finished, including its item fade
        // and any video preparation.
        isRefreshingPage = false;
    }
    
    /// <summary>
    /// ButtonPresenter calls this on a click of the button keyed LeftBtn, and OnRightButtonClick
    /// for RightBtn.
    /// </summary>
    private void OnLeftButtonClick()
    {
        if (currentPageIndex > 0)
        {
            NavigateToPage(currentPageIndex - 1);
        }
    }
    
    private void OnRightButtonClick()
    {
        if (currentPageIndex < pages.Count - 1)
        {
            NavigateToPage(currentPageIndex + 1);
        }
    }

    /// <summary>
    /// Rebuilds one dot per page under pageInfoContainer. With zero or one page, or without a
    /// container or prefab, the old dots are still removed and no new ones are made.
    /// </summary>
    private void CreatePageIndicators()
    {
        // Clear existing indicators
        foreach (var indicator in pageIndicators)
        {
            if (indicator != null) Destroy(indicator.gameObject);
        }
        pageIndicators.Clear();
        
        if (pageInfoContainer == null || pageIndicatorPrefab == null || pages == null || pages.Count <= 1)
            return;
        
        for (int i = 0; i < pages.Count; i++)
        {
            GameObject indicatorObj = Instantiate(pageIndicatorPrefab, pageInfoContainer);
            Image indicator = indicatorObj.GetComponent<Image>();
            if (indicator != null)
            {
                pageIndicators.Add(indicator);
            }
        }
        
        UpdatePageIndicators();
    }
    
    /// <summary>
    /// With 4 pages and currentPageIndex 1, dot 1 gets activePageColor and dots 0, 2 and 3 get
    /// inactivePageColor.
    /// </summary>
    private void UpdatePageIndicators()
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            if (pageIndicators[i] != null)
            {
                pageIndicators[i].color = (i == currentPageIndex) ? activePageColor : inactivePageColor;
            }
        }
    }

    /// <summary>
    /// The buttons at the ends are hidden, not just disabled: with 3 pages, index 0 hides the left
    /// button, index 2 hides the right one and index 1 shows both.
    /// </summary>
    private void UpdateButtonStates()
    {
        if (leftBtn != null)
        {
            bool hasPrevious = currentPageIndex > 0;
            leftBtn.SetEnable(hasPrevious);
            leftBtn.gameObject.SetActive(hasPrevious);
        }
        
        if (rightBtn != null)
        {
            bool hasNext = currentPageIndex < pages.Count - 1;
            rightBtn.SetEnable(hasNext);
            rightBtn.gameObject.SetActive(hasNext);
        }
    }

    /// <summary>
    /// Only the horizontal part counts, and only when its absolute value is above 0.5. With x = 0.7
    /// on page 1 of 3, the view moves to page 2; a second push 0.1 seconds later is dropped by the
    /// 0.2-second cooldown.
    /// </summary>
    public void HandleNavigate(Vector2 direction)
    {
        // Cooldown check to prevent rapid page navigation
        if (Time.unscaledTime - lastNavigateTime < navigateCooldown)
            return;
        
        // Horizontal navigation
        if (Mathf.Abs(direction.x) > 0.5f)
        {
            if (direction.x > 0 && currentPageIndex < pages.Count - 1)
            {
                // The cooldown starts whenever a move is requested, even when NavigateToPage then
                // drops it because a page is still loading.
                lastNavigateTime = Time.unscaledTime;
                NavigateToPage(currentPageIndex + 1);
            }
            else if (direction.x < 0 && currentPageIndex > 0)
            {
                lastNavigateTime = Time.unscaledTime;
                NavigateToPage(currentPageIndex - 1);
            }
        }
    }

    public void HandleSubmit()
    {
        // Submit currently does nothing
    }

    public bool HandleCancel()
    {
        // When multiple pages exist, must view last page before closing
        if (pages != null && pages.Count > 1 && !hasViewedLastPage)
        {
            Debug.Log("Cannot close popup until last page is viewed");
            return false;
        }
        
        // Close on last page or single page: the stack pops this view, and ReleaseFocus closes it
        return true;
    }

    /// <summary>
    /// For localized fields, switches the font to the dialogue font as well as the text; plain
    /// titles and descriptions keep their current font and text.
    /// </summary>
    void OnLocalizedChanged(Locale locale)
    {
        if (!string.IsNullOrEmpty(titleLocalizedData.Key))
        {
            titleText.font = LocalizedUtil.GetDialogueFont();
            titleText.text = titleLocalizedData.LocalizedText;
        }

        if (!string.IsNullOrEmpty(descriptionLocalizedData.Key))
        {
            descriptionText.font = LocalizedUtil.GetDialogueFont();
            descriptionText.text = descriptionLocalizedData.LocalizedText;
        }
    }

    // Parse video key from format {Video:KeyName}
    private string ParseVideoKey(string contentID)
    {
        // "{Video:Intro}" has length 13, so Substring(7, 13 - 8) skips the 7 characters of
        // "{Video:", drops the closing brace and gives "Intro". "{Video:}" gives an empty key,
        // which ShowPage does not treat as a video.
        if (string.IsNullOrEmpty(contentID)) return null;
        
        // Check if content is in the format {Video:KeyName}
        if (contentID.StartsWith("{Video:") && contentID.EndsWith("}"))
        {
            // Extract key between "{Video:" and "}"
            return contentID.Substring(7, contentID.Length - 8);
        }
        
        return null;
    }
    
    // Video loading and playback
    private IEnumerator LoadAndPlayVideo(string videoKey)
    {
        if (videoPlayer == null)
        {
            Debug.LogError("VideoPlayer component is not assigned!");
            yield break;
        }
        
        // Load video clip from Addressables using key
        if (cachedVideoHandle.HasValue)
        {
            // The clip is taken off the player before the previous handle is released, and then
            // the new clip is loaded.
            videoPlayer.clip = null;
            Addressables.Release(cachedVideoHandle.Value);
            cachedVideoHandle = null;
        }
        var videoHandle = Addressables.LoadAssetAsync<VideoClip>(videoKey);
        // Stored before the wait, so a Close that runs during the load still releases this handle.
        cachedVideoHandle = videoHandle;
        yield return videoHandle;
        
        if (videoHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Debug.LogError($"Failed to load video: {videoKey}");
            Addressables.Release(videoHandle);
            cachedVideoHandle = null;
            yield break;
        }
        
        VideoClip clip = videoHandle.Result;
        
        // Setup VideoPlayer
        videoPlayer.clip = clip;
        // Sets looping output into the render texture, which the raw image below displays.
        videoPlayer.renderMode = VideoRenderMode.RenderTexture;
        videoPlayer.targetTexture = videoRenderTexture;
        videoPlayer.isLooping = true;
        videoPlayer.playOnAwake = false;
        
        // Set RawImage texture
        if (videoRawImage != null && videoRenderTexture != null)
        {
            videoRawImage.texture = videoRenderTexture;
        }
        
        // Prepare and play video
        videoPlayer.Prepare();
        // Waits a frame at a time until preparation has finished, and then until playback has
        // really begun, so the fade below starts once frames are being produced.
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }
        
        videoPlayer.Play();
        
        // Wait until video actually starts playing
        while (!videoPlayer.isPlaying)
        {
            yield return null;
        }
        
        // Fade in the video
        if (videoRawImage != null)
        {
            // Tweens from the black set in ShowPage to white over half a second.
            videoRawImage.DOColor(Color.white, 0.5f);
        }
    }

    /// <summary>
    /// Routes click events from the page buttons back to the view. Events other than Click, and
    /// views that are not SelectableButtonUI, are ignored; the handler is chosen by the Key
    /// assigned in Show.
    /// </summary>
    private class ButtonPresenter : Presenter
    {
        private readonly PopUpView popUpView;

        public ButtonPresenter(PopUpView view)
        {
            popUpView = view;
        }

        public override void OnViewEvented<T>(T view, ViewEventType viewEventType)
        {
            if (viewEventType != ViewEventType.Click) return;

            if (view is SelectableButtonUI button)
            {
                switch (button.Key)
                {
                    case "LeftBtn":
                        popUpView.OnLeftButtonClick();
                        break;
                    case "RightBtn":
                        popUpView.OnRightButtonClick();
                        break;
                }
            }
        }
    }
}
