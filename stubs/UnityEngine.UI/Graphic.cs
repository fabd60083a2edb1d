// Stand-in for uGUI's graphics (Graphic, MaskableGraphic, Image, RawImage, legacy Text): they hold their colour,
// material, sprite or texture, fill and text; Image and Text report preferred sizes to the layout (a sprite's
// native size; text at fontSize x 0.5 per character and fontSize x 1.2 per line). Nothing is drawn.
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material sharedDefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (sharedDefaultMaterial == null)
                {
                    sharedDefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                }
                return sharedDefaultMaterial;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }

        public virtual Material defaultMaterial
        {
            get { return defaultGraphicMaterial; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        private Sprite overrideSpriteValue;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite
        {
            get { return overrideSpriteValue != null ? overrideSpriteValue : m_Sprite; }
            set { overrideSpriteValue = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        // Pixels of the sprite per canvas unit, with the canvas reference of 100 pixels per unit.
        public float pixelsPerUnit
        {
            get { return overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f; }
        }

        public override void SetNativeSize()
        {
            if (overrideSprite == null)
            {
                return;
            }
            Vector2 size = overrideSprite.rect.size / pixelsPerUnit;
            RectTransform rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = size;
        }

        public float minWidth
        {
            get { return 0f; }
        }

        public float minHeight
        {
            get { return 0f; }
        }

        public float preferredWidth
        {
            // Unity uses the sprite's full rect only for Simple and Filled images, and the border
            // size for Sliced and Tiled ones. This stub has no image type, so it always uses the
            // full rect.
            get { return overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f; }
        }

        public float preferredHeight
        {
            get { return overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f; }
        }

        public int layoutPriority
        {
            get { return 0; }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;
        public bool supportRichText { get; set; } = true;

        public float minWidth
        {
            get { return 0f; }
        }

        public float minHeight
        {
            get { return 0f; }
        }

        public float preferredWidth
        {
            get { return TextMetrics.Measure(text, supportRichText, fontSize, 0f, -1).x; }
        }

        public float preferredHeight
        {
            get { return TextMetrics.Measure(text, supportRichText, fontSize, rectTransform.rect.width, -1).y; }
        }

        public int layoutPriority
        {
            get { return 0; }
        }
    }
}
