/*
 * A pooled speech bubble that follows a Transform in the world. Show fills it from a DialogueData,
 * fades it in, starts the typewriter and starts a coroutine that animates the text every frame.
 * After each Cinemachine camera update for the MainCamera-tagged camera, the bubble places itself
 * above its tracked Transform, clamped inside the screen. In LateUpdate, while the bubble is in
 * use, it resizes its background to fit the rendered text. Typewriter markers named waitinput and
 * restart call back into the game's DialogueManager. Hide fades the bubble out and deactivates it,
 * while SetStencilID and SetSortingOrder give each bubble its own material copies and canvas
 * order.
 */
using Cinemachine;
using DG.Tweening;
using Febucci.UI;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class DialogueTextBubble : MonoBehaviour
{
    /// <summary>
    /// True from Show until Hide or Skip. It gates the LateUpdate resizing, and while it is false
    /// IsTypingComplete reports true.
    /// </summary>
    public bool IsInUse { get; private set; }
    public Transform TargetToTrack { get; private set; }

    [Tooltip("텍스트와 배경 이미지 사이의 여백입니다.")]
    [SerializeField] private Vector2 padding = new Vector2(40f, 30f);
    [Tooltip("배경이 텍스트 크기를 따라가는 부드러운 정도입니다. (낮을수록 빠름)")]
    [SerializeField] private float resizeSmoothTime = 0.08f;
    [SerializeField] private float lineHeight = 60f;
    [SerializeField] private float minimumWidth = 200f;

    [Header("Tracking Settings")]
    [SerializeField] private Vector3 worldOffset = new Vector3(0, 2.2f, 0);
    [SerializeField] private float screenPadding = 30f;

    [Header("UI Components")]
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image portrait;
    [SerializeField] private TextAnimator_TMP dialogueText;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private Febucci.UI.Core.TypewriterCore typewriterCore;

    [Header("Dynamic Sizing")]
    [Tooltip("텍스트 크기에 맞춰 조절될 배경 이미지입니다. (Image Type = Sliced)")]
    [SerializeField] private Image backGroundImage;
    [SerializeField] private Image trailImage;

    [SerializeField] private RectTransform tailUpRectTransform;
    [SerializeField] private RectTransform tailDownRectTransform;

    private RectTransform rectTransform;
    private RectTransform backGroundRectTransform;
    private RectTransform trailRectTransform;
    private TextMeshProUGUI dialogueTMP;
    private Vector2 targetSize;
    private Vector2 currentSize;
    private Vector2 resizeVelocity;
    private Vector2 startAnchorPosition;
    /// <summary>
    /// worldOffset plus the current data's PositionOffset. Awake sets it to worldOffset, and every
    /// Show recomputes it.
    /// </summary>
    private Vector3 finalWorldOffset;

    private Canvas canvas;
    private Material trailMaterial;
    private Material backgroundMaterial;
    private Material dialogueTMPMaterial;
    private Material nameTMPMaterial;

    private string fullText = "";

    private DialogueData currentData;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // The rect that gets resized is the parent of the background image, not the image itself.
        backGroundRectTransform = backGroundImage.transform.parent.GetComponent<RectTransform>();
        trailRectTransform = trailImage.rectTransform;
        dialogueTMP = dialogueText.GetComponent<TextMeshProUGUI>();
        // Starts invisible and inactive; Show turns it back on.
        canvasGroup.alpha = 0;
        gameObject.SetActive(false);

        // Cached so that every Show can put the background back at its authored anchored position.
        startAnchorPosition = backGroundRectTransform.anchoredPosition;
        finalWorldOffset = worldOffset;
    }

    private void OnEnable()
    {
        // Removing the handler before adding it keeps at most one subscription.
        CinemachineCore.CameraUpdatedEvent.RemoveListener(OnCameraUpdated);
        CinemachineCore.CameraUpdatedEvent.AddListener(OnCameraUpdated);
    }

    private void OnDisable()
    {
        CinemachineCore.CameraUpdatedEvent.RemoveListener(OnCameraUpdated);
    }

    /// <summary>
    /// Runs after the brain has moved the camera, so the projection uses this frame's camera pose.
    /// Brains whose output camera is not tagged MainCamera are ignored, because UpdatePosition
    /// projects through Camera.main.
    /// </summary>
    private void OnCameraUpdated(CinemachineBrain brain)
    {
        if (brain == null || brain.OutputCamera == null)
            return;

        if (!brain.OutputCamera.CompareTag("MainCamera"))
            return;

        if (TargetToTrack != null)
        {
            UpdatePosition();
        }
    }

    private void LateUpdate()
    {
        if (IsInUse)
        {
            UpdateBubbleSize();
        }
    }

    private void UpdatePosition()
    {
        Vector3 worldPosition = TargetToTrack.position + finalWorldOffset;
        // The result is in screen pixels. Its z is dropped because rectTransform.position is set
        // directly to this point.
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);

        float scale = rectTransform.lossyScale.y;
        screenPosition.z = 0;

        // screenPadding is in canvas units and is turned into pixels by the lossy scale. For
        // example, 30 at scale 0.5 keeps the point 15 px inside each screen edge.
        float padding = screenPadding * scale;
        screenPosition.x = Mathf.Clamp(screenPosition.x, padding, Screen.width - padding);
        screenPosition.y = Mathf.Clamp(screenPosition.y, padding, Screen.height - padding);
        // After clamping, the point is raised by the background height times its pivot y. For
        // example, a 120-tall background with pivot 0.5 at scale 0.5 moves up 30 px.
        screenPosition.y += backGroundRectTransform.sizeDelta.y * backGroundRectTransform.pivot.y * scale;

        rectTransform.position = screenPosition;
    }

    private void UpdateBubbleSize()
    {
        if (backGroundRectTransform == null || dialogueTMP == null)
            return;

        // Smoothing starts from the size actually on the rect, which Show or Skip may have set
        // directly.
        Vector2 cachedSize = backGroundRectTransform.sizeDelta;

        dialogueTMP.ForceMeshUpdate();
        Vector2 textSize = dialogueTMP.GetRenderedValues(false);

        // When nothing is rendered yet, the last computed size is kept so the background does not
        // collapse to zero.
        if (textSize.y <= 0.01f)
        {
            if (currentSize.y > 0)
                backGroundRectTransform.sizeDelta = currentSize;

            return;
        }

        // Height comes from the line count, not the rendered height, and is not smoothed. For
        // example, 3 lines with lineHeight 60 and padding.y 30 give a height of 210.
        float lineHeight = dialogueTMP.textInfo.lineCount * this.lineHeight + this.padding.y;
        Vector2 padding = textSize + this.padding;
        padding.x = Mathf.Max(padding.x, minimumWidth);
        padding.y = lineHeight;

        // Width is the rendered width plus padding.x, at least minimumWidth, eased toward over
        // about resizeSmoothTime. resizeVelocity.x carries the damping state between frames, and
        // Show and Skip zero it.
        currentSize.x = Mathf.SmoothDamp(cachedSize.x, padding.x, ref resizeVelocity.x, resizeSmoothTime);
        currentSize.y = padding.y;
        backGroundRectTransform.sizeDelta = currentSize;
    }

    public void Show(DialogueData data, Transform target)
    {
        // Only the first Show of a use fades in. Showing again on a bubble that is already in use
        // just swaps its content.
        if (!IsInUse)
        {
            IsInUse = true;
            TargetToTrack = target;
            canvasGroup.DOKill();
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, 0.25f);
        }

        // Only while the GameObject is still inactive, the background shrinks to the padding size
        // and the smoothing state is cleared.
        if (backGroundRectTransform != null && gameObject.activeSelf == false)
        {
            backGroundRectTransform.sizeDelta = this.padding;
            currentSize = backGroundRectTransform.sizeDelta;
            targetSize = currentSize;
            resizeVelocity = Vector2.zero;
        }

        gameObject.SetActive(true);
        // Stops the previous LoopTypewriter so that only one coroutine animates the text.
        StopAllCoroutines();
        currentData = data;

        backGroundRectTransform.anchoredPosition = startAnchorPosition;
        fullText = data.GetDialogue();
        finalWorldOffset = worldOffset + (Vector3)data.PositionOffset;
        portrait.sprite = data.Sprite;
        portrait.color = data.SpriteColor;
        // Background and tail use the data colour darkened to 70% with full alpha. Stop later
        // fades them to the undarkened colour.
        Color color = data.BackgroundColor * 0.7f;
        color.a = 1;
        backGroundImage.color = color;
        trailImage.color = color;
        // The tail is re-parented under the upper or lower tail anchor, then its position and
        // rotation are zeroed, so its placement comes entirely from that anchor.
        if (data.TailVerticalFlip)
            trailImage.transform.SetParent(tailUpRectTransform);
        else
            trailImage.transform.SetParent(tailDownRectTransform);
        trailRectTransform.anchoredPosition = Vector3.zero;
        trailRectTransform.localRotation = Quaternion.identity;

        var dialogueFont = LocalizedUtil.GetDialogueFont();
        dialogueText.TMProComponent.font = dialogueFont;
        nameText.font = dialogueFont;
        nameText.SetText(data.GetName());
        // Removing first keeps the listener single when a showing bubble is shown again.
        typewriterCore.onMessage.RemoveListener(OnTypewriterMessage);
        typewriterCore.onMessage.AddListener(OnTypewriterMessage);
        typewriterCore.ShowText(fullText);
        Canvas.ForceUpdateCanvases();
        StartCoroutine(LoopTypewriter());
    }

    public void Hide()
    {
        // IsInUse drops at once, but the target is kept and the object stays active until the 0.2
        // s fade ends, so the bubble keeps following its speaker while it fades. A Show during the
        // fade kills the tween, so its OnComplete never deactivates the reused bubble.
        IsInUse = false;
        typewriterCore.onMessage.RemoveListener(OnTypewriterMessage);
        StopAllCoroutines();
        canvasGroup.DOKill();
        canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            TargetToTrack = null;
            gameObject.SetActive(false);
        });
    }

    public void Stop()
    {
        // Fades the background and tail from the darkened show colour to the full BackgroundColor.
        // currentData is only set by Show, so a Show must come first.
        backGroundImage.DOColor(currentData.BackgroundColor, 0.2f);
        trailImage.DOColor(currentData.BackgroundColor, 0.2f);
    }

    public void Skip()
    {
        if (!IsInUse || string.IsNullOrEmpty(fullText))
            return;

        // Puts in the whole text and animates it once. It then snaps the background to its final
        // size with the same formula as UpdateBubbleSize, without smoothing.
        dialogueText.SetText(fullText);
        dialogueText.Animate(Time.deltaTime);

        // TMP 텍스트와 패딩을 포함하여 최종 크기 계산
        dialogueTMP.ForceMeshUpdate(false, false);
        Vector2 textSize = dialogueTMP.GetRenderedValues(false) + padding;
        float lineHeight = dialogueTMP.textInfo.lineCount * this.lineHeight + padding.y;
        textSize.x = Mathf.Max(textSize.x, minimumWidth);
        textSize.y = lineHeight;

        // 배경 크기를 즉시 최종 크기로 설정
        backGroundRectTransform.sizeDelta = textSize;
        currentSize = textSize;
        targetSize = textSize;
        // 부드러운 전환을 위해 SmoothDamp를 재설정
        resizeVelocity = Vector2.zero;

        // Clearing IsInUse stops the LateUpdate resizing and makes IsTypingComplete return true.
        // The bubble stays visible, and a later Show fades it in from zero again.
        this.IsInUse = false;
    }

    public bool IsTypingComplete()
    {
        if (IsInUse == false)
            return true;

        // While in use, typing counts as done once the typewriter is no longer showing text.
        return typewriterCore.isShowingText == false;
    }

    /// <summary>
    /// Animates the text by hand with each frame's delta time. It runs until StopAllCoroutines is
    /// called in Show or Hide.
    /// </summary>
    private IEnumerator LoopTypewriter()
    {
        while (true)
        {
            dialogueText.Animate(Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// waitinput and restart are markers inside the dialogue text. Both go through the global
    /// DialogueManager, so restart resets every speaker's dialogue, not just this bubble.
    /// </summary>
    void OnTypewriterMessage(Febucci.UI.Core.Parsing.EventMarker eventMarker)
    {
        switch (eventMarker.name)
        {
            case "waitinput":
            {
                GameManager.Instance.DialogueManager.StopDialogue();
            }
            break;
            case "restart":
            {
                GameManager.Instance.DialogueManager.ResetDialogue();
            }
            break;
        }
    }

    /// <summary>
    /// The tail and background materials are each copied on the first call and reused afterwards,
    /// so setting _Stencil here leaves the shared materials unchanged.
    /// </summary>
    public void SetStencilID(int stencilID)
    {
        // Image 배경 설정
        if (trailMaterial == null)
        {
            trailMaterial = new Material(trailImage.material);
            trailImage.material = trailMaterial;
        }
        trailMaterial.SetFloat("_Stencil", stencilID);

        if (backgroundMaterial == null)
        {
            backgroundMaterial = new Material(backGroundImage.material);
            backGroundImage.material = backgroundMaterial;
        }
        backgroundMaterial.SetFloat("_Stencil", stencilID);

        // 모든 TMP 텍스트의 Stencil 설정 초기화
        SetTextMeshProStencilAlways(dialogueTMP);
        SetTextMeshProStencilAlways(nameText);
    }

    /// <summary>
    /// Copies a text's shared font material once per component and sets its stencil test to Always
    /// with reference 0. The text therefore draws whatever stencil values the bubble images write.
    /// </summary>
    private void SetTextMeshProStencilAlways(TextMeshProUGUI tmpComponent)
    {
        if (tmpComponent == null)
            return;

        // 해당 TMP의 머티리얼을 인스턴스화하여 공유 머티리얼 변경 방지
        Material mat = null;
        // Any component other than dialogueTMP gets the name-text material slot.
        if (tmpComponent == dialogueTMP)
        {
            if (dialogueTMPMaterial == null)
            {
                dialogueTMPMaterial = new Material(tmpComponent.fontSharedMaterial);
                tmpComponent.fontMaterial = dialogueTMPMaterial;
            }
            mat = dialogueTMPMaterial;
        }
        else
        {
            if (nameTMPMaterial == null)
            {
                nameTMPMaterial = new Material(tmpComponent.fontSharedMaterial);
                tmpComponent.fontMaterial = nameTMPMaterial;
            }
            mat = nameTMPMaterial;
        }

        if (mat != null)
        {
            // Stencil 설정을 항상 마스크 내부를 보이도록 리셋
            mat.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.Always);
            mat.SetInt("_Stencil", 0);
            mat.SetInt("_StencilOp", (int)UnityEngine.Rendering.StencilOp.Keep);
            mat.SetInt("_StencilReadMask", 255);
            mat.SetInt("_StencilWriteMask", 255);

            // ColorMask 이슈 해결 (일부 셰이더에서 Stencil 작동 실패 방지)
            if (mat.HasProperty("_ColorMask"))
            {
                // 15 enables writing to all four colour channels.
                mat.SetInt("_ColorMask", 15);
            }
        }
    }

    public void SetSortingOrder(int sortingOrder)
    {
        // The Canvas is found or added once, and overrideSorting is set at that point so that
        // sortingOrder takes effect independently of the parent canvas.
        if (canvas == null)
        {
            canvas = gameObject.GetComponent<Canvas>();
            if (canvas == null)
                canvas = gameObject.AddComponent<Canvas>();

            canvas.overrideSorting = true;
        }

        // The TexCoord1 channel is enabled on every call, not only when the canvas is created.
        canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1;
        canvas.sortingOrder = sortingOrder;
    }
}
