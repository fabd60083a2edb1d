// Stand-in for Febucci Text Animator's typewriters (TypewriterCore, TypewriterByCharacter): ShowText hides the text
// and reveals one more character every waitForNormalChars seconds of scaled (or, if set, unscaled) time, raising
// onTypewriterStart, onCharacterVisible, onMessage for each event tag reached, and onTextShowed at the end.
using Febucci.UI.Core.Parsing;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
    public abstract class TypewriterCore : MonoBehaviour
    {
        public UnityEvent onTextShowed = new UnityEvent();
        public UnityEvent onTypewriterStart = new UnityEvent();
        public UnityEvent<char> onCharacterVisible = new UnityEvent<char>();
        public UnityEvent<EventMarker> onMessage = new UnityEvent<EventMarker>();

        // Stand-in setting: type with Time.unscaledDeltaTime instead of Time.deltaTime.
        public bool useUnscaledTime;

        private TAnimCore textAnimator;
        private int shown;
        private int nextEvent;
        private float timer;

        public bool isShowingText { get; private set; }

        public TAnimCore TextAnimator
        {
            get
            {
                if (textAnimator == null)
                {
                    textAnimator = GetComponent<TAnimCore>();
                }
                return textAnimator;
            }
        }

        protected abstract float WaitTimeOf(char character);

        public void ShowText(string text)
        {
            TextAnimator.Assign(text, true);
            StartShowingText(true);
        }

        public void StartShowingText(bool restart = false)
        {
            if (restart || !isShowingText)
            {
                shown = restart ? 0 : shown;
                nextEvent = restart ? 0 : nextEvent;
                timer = 0f;
            }
            TextAnimator.SetVisibleCharacters(shown);
            isShowingText = true;
            onTypewriterStart.Invoke();
            RaiseEventsUpTo(shown);
        }

        internal void EndTyping(bool raiseEvents)
        {
            shown = TextAnimator.CharactersCount;
            TextAnimator.SetVisibleCharacters(shown);
            if (raiseEvents)
            {
                RaiseEventsUpTo(shown);
            }
            nextEvent = TextAnimator.events.Count;
            isShowingText = false;
            onTextShowed.Invoke();
        }

        private void Update()
        {
            if (!isShowingText)
            {
                return;
            }
            timer += useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            int total = TextAnimator.CharactersCount;
            string visible = TextAnimator.VisibleText;
            while (isShowingText && shown < total)
            {
                float wait = WaitTimeOf(shown < visible.Length ? visible[shown] : ' ');
                if (timer < wait)
                {
                    return;
                }
                timer -= wait;
                shown++;
                TextAnimator.SetVisibleCharacters(shown);
                if (shown - 1 < visible.Length)
                {
                    onCharacterVisible.Invoke(visible[shown - 1]);
                }
                RaiseEventsUpTo(shown);
            }
            if (isShowingText && shown >= total)
            {
                isShowingText = false;
                onTextShowed.Invoke();
            }
        }

        private void RaiseEventsUpTo(int index)
        {
            while (isShowingText && nextEvent < TextAnimator.events.Count && TextAnimator.events[nextEvent].index <= index)
            {
                EventMarker marker = TextAnimator.events[nextEvent];
                nextEvent++;
                onMessage.Invoke(marker);
            }
        }
    }
}

namespace Febucci.UI
{
    public class TypewriterByCharacter : Febucci.UI.Core.TypewriterCore
    {
        public float waitForNormalChars = 0.04f;

        /// <summary>
        /// Every character waits waitForNormalChars in this stub, whereas Text Animator's
        /// TypewriterByCharacter also has longer waits for punctuation.
        /// </summary>
        protected override float WaitTimeOf(char character)
        {
            return waitForNormalChars;
        }
    }
}
