// Stand-in for Febucci Text Animator's text component (TAnimCore, TextAnimator_TMP): holds the full text, hands
// TextMeshPro the text without event tags and keeps the events for the typewriter. Letter animation is visual and
// is not done; Animate only counts time.
using System.Collections.Generic;
using Febucci.UI.Core.Parsing;
using TMPro;
using UnityEngine;

namespace Febucci.UI.Core
{
    public abstract class TAnimCore : MonoBehaviour
    {
        internal readonly List<EventMarker> events = new List<EventMarker>();
        private string fullText = string.Empty;

        public int CharactersCount
        {
            get { return VisibleText.Length; }
        }

        internal string VisibleText { get; private set; } = string.Empty;

        public float time { get; private set; }

        protected abstract void SetComponentText(string text);

        // Shows the whole text at once; a typewriter still typing on this object stops there.
        public void SetText(string text)
        {
            Assign(text, false);
            TypewriterCore typewriter = GetComponent<TypewriterCore>();
            if (typewriter != null && typewriter.isShowingText)
            {
                typewriter.EndTyping(false);
            }
        }

        internal void Assign(string text, bool hideText)
        {
            fullText = text ?? string.Empty;
            events.Clear();
            string visible;
            SetComponentText(EventParser.Parse(fullText, events, out visible));
            VisibleText = visible;
            SetVisibleCharacters(hideText ? 0 : visible.Length);
        }

        internal abstract void SetVisibleCharacters(int count);

        public void Animate(float deltaTime)
        {
            time += deltaTime;
        }
    }
}

namespace Febucci.UI
{
    public class TextAnimator_TMP : Febucci.UI.Core.TAnimCore
    {
        private TMP_Text tmp;

        public TMP_Text TMProComponent
        {
            get
            {
                if (tmp == null)
                {
                    tmp = GetComponent<TMP_Text>();
                }
                return tmp;
            }
        }

        protected override void SetComponentText(string text)
        {
            if (TMProComponent != null)
            {
                TMProComponent.text = text;
            }
        }

        internal override void SetVisibleCharacters(int count)
        {
            if (TMProComponent != null)
            {
                TMProComponent.maxVisibleCharacters = count >= CharactersCount ? 99999 : count;
            }
        }
    }
}
