// Stand-in for TextMeshPro (TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset, TMP_TextInfo): the components
// hold their text, font, size, materials and visible-character limit; sizes, lines and rendered values are worked
// out plainly by TextMetrics and feed the uGUI layout. No mesh is built.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public bool isVisible;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected Material m_sharedMaterial;
        private Material instanceMaterial;
        private readonly TMP_TextInfo info = new TMP_TextInfo();

        public virtual string text
        {
            get { return m_text; }
            set
            {
                m_text = value ?? string.Empty;
                havePropertiesChanged = true;
            }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                m_fontAsset = value;
                havePropertiesChanged = true;
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                havePropertiesChanged = true;
            }
        }

        public virtual Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial != null)
                {
                    return m_sharedMaterial;
                }
                return m_fontAsset != null && m_fontAsset.material != null ? m_fontAsset.material : defaultMaterial;
            }
            set { m_sharedMaterial = value; }
        }

        public virtual Material fontMaterial
        {
            get
            {
                if (instanceMaterial == null)
                {
                    instanceMaterial = new Material(fontSharedMaterial);
                }
                return instanceMaterial;
            }
            set
            {
                instanceMaterial = value;
                m_sharedMaterial = value;
            }
        }

        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        public bool havePropertiesChanged { get; set; }

        /// <summary>
        /// Every read rebuilds the character and line info in this stub, unlike TextMeshPro, which
        /// gives the info from the last mesh update without forcing one.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                ForceMeshUpdate();
                return info;
            }
        }

        public float preferredWidth
        {
            get { return TextMetrics.Measure(m_text, richText, m_fontSize, 0f, -1).x; }
        }

        public float preferredHeight
        {
            get { return TextMetrics.Measure(m_text, richText, m_fontSize, WrapWidth, -1).y; }
        }

        public float minWidth
        {
            get { return 0f; }
        }

        public float minHeight
        {
            get { return 0f; }
        }

        public int layoutPriority
        {
            get { return 0; }
        }

        private float WrapWidth
        {
            get { return enableWordWrapping && rectTransform != null ? rectTransform.rect.width : 0f; }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }

        public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
        {
            return TextMetrics.Measure(m_text, richText, m_fontSize, WrapWidth, onlyVisibleCharacters ? maxVisibleCharacters : -1);
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            List<string> lines = TextMetrics.Lines(m_text, richText, m_fontSize, WrapWidth);
            List<TMP_CharacterInfo> chars = new List<TMP_CharacterInfo>();
            for (int line = 0; line < lines.Count; line++)
            {
                foreach (char c in lines[line])
                {
                    chars.Add(new TMP_CharacterInfo { character = c, index = chars.Count, lineNumber = line, isVisible = chars.Count < maxVisibleCharacters && !char.IsWhiteSpace(c) });
                }
            }
            info.characterCount = chars.Count;
            info.lineCount = string.IsNullOrEmpty(m_text) ? 0 : lines.Count;
            info.characterInfo = chars.ToArray();
            havePropertiesChanged = false;
        }

        public void UpdateFontAsset()
        {
            havePropertiesChanged = true;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
