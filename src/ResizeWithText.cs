using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(LayoutElement))]
public class ResizeWithText : MonoBehaviour
{
    [Header("Inner Text to fit")]
    [SerializeField] private TextMeshProUGUI targetText;
    [SerializeField] public Image image;
    [SerializeField] private Image boxImage;
    [SerializeField] private float imageRatio = 1f;
    public LayoutElement layoutElement;

    readonly Vector2 padding = Vector2.one;

    public void SetIcon(Sprite sprite)
    {
        // Set the size of the icon
        image.sprite = sprite;
        image.SetNativeSize();
        // Scales the sprite's native pixel size, so an imageRatio of 0.5 on a 64x64 sprite gives a
        // 32x32 icon.
        image.rectTransform.sizeDelta *= imageRatio;

        //enable the icon and disable the text
        targetText.gameObject.SetActive(false);
        image.gameObject.SetActive(true);
        // The box colour is not restored by SetText, so once an icon has been shown the box stays
        // clear.
        boxImage.color = Color.clear; // Hide the box image if we are showing an icon
    }

    public void SetText(string text)
    {
        targetText.text = text;
        image.gameObject.SetActive(false);
        targetText.gameObject.SetActive(true);
        //enable the text and disable the icon
    }

    /// <summary>
    /// Runs every frame while the text is active, so the box tracks text changes made after
    /// SetText; with the text hidden the last size is kept.
    /// </summary>
    private void LateUpdate()
    {
        if (targetText == null || !targetText.gameObject.activeSelf)
            return;
        // A preferred width of 120 gives a layout width of 121, since padding adds one unit on
        // each axis.
        var w = targetText.preferredWidth + padding.x;
        var h = targetText.preferredHeight + padding.y;
        layoutElement.preferredWidth = w;
        layoutElement.preferredHeight = h;

        // force UI rebuild immediately so parent LayoutGroup updates now
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
