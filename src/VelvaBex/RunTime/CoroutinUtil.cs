using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Timed effects run as coroutines on the behaviour that asks for them.
    /// </summary>
    public static class CoroutinUtil
    {
        /// <summary>
        /// Blinks for duration: onBlink gets 1 and 0 in turn, each held for an interval that shrinks
        /// from intervalMax to intervalMin as time runs out, so the blinking speeds up. onDone runs
        /// at the end.
        /// </summary>
        public static Coroutine FasterBlit(this MonoBehaviour owner, float duration, float intervalMax, float intervalMin,
            Action<float> onBlink, Action onDone)
        {
            return owner.StartCoroutine(FasterBlitRoutine(duration, intervalMax, intervalMin, onBlink, onDone));
        }

        private static IEnumerator FasterBlitRoutine(float duration, float intervalMax, float intervalMin,
            Action<float> onBlink, Action onDone)
        {
            float elapsed = 0f;
            bool isOn = true;
            while (elapsed < duration)
            {
                onBlink?.Invoke(isOn ? 1f : 0f);
                isOn = !isOn;

                float ratio = duration > 0f ? elapsed / duration : 1f;
                float interval = Mathf.Max(Mathf.Lerp(intervalMax, intervalMin, ratio), 0.0001f);
                float wait = Mathf.Min(interval, duration - elapsed);
                yield return new WaitForSeconds(wait);
                elapsed += wait;
            }

            onDone?.Invoke();
        }

        /// <summary>
        /// Blinks for duration at a steady step: onBlink gets 1 and 0 in turn every step seconds,
        /// then onDone runs.
        /// </summary>
        public static Coroutine StepBlit(this MonoBehaviour owner, float duration, float step, Action<float> onBlink, Action onDone)
        {
            return owner.StartCoroutine(StepBlitRoutine(duration, step, onBlink, onDone));
        }

        private static IEnumerator StepBlitRoutine(float duration, float step, Action<float> onBlink, Action onDone)
        {
            float elapsed = 0f;
            bool isOn = true;
            float interval = Mathf.Max(step, 0.0001f);
            while (elapsed < duration)
            {
                onBlink?.Invoke(isOn ? 1f : 0f);
                isOn = !isOn;

                float wait = Mathf.Min(interval, duration - elapsed);
                yield return new WaitForSeconds(wait);
                elapsed += wait;
            }

            onDone?.Invoke();
        }

        /// <summary>
        /// Runs action once after seconds of scaled time.
        /// </summary>
        public static Coroutine Timer(this MonoBehaviour owner, float seconds, Action action)
        {
            return owner.StartCoroutine(TimerRoutine(seconds, action));
        }

        private static IEnumerator TimerRoutine(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }

        /// <summary>
        /// Moves child under parent at the end of the frame. The wait runs on the game manager, as
        /// the child may be inactive; without one the move is made at once.
        /// </summary>
        public static void ChangeParentWaitOneFrame(Transform child, Transform parent)
        {
            var runner = Singleton<GameManager>.Instance;
            if (runner == null || !runner.isActiveAndEnabled)
            {
                child.SetParent(parent);
                return;
            }

            runner.StartCoroutine(ChangeParentRoutine(child, parent));
        }

        private static IEnumerator ChangeParentRoutine(Transform child, Transform parent)
        {
            yield return new WaitForEndOfFrame();
            // Either side may have been destroyed while waiting.
            if (child != null && parent != null)
            {
                child.SetParent(parent);
            }
        }

        /// <summary>
        /// "#RRGGBB" or "#RRGGBBAA" (the # may be left out) as a colour; anything else gives white.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color.white;
            }

            hex = hex.TrimStart('#');
            if ((hex.Length != 6 && hex.Length != 8)
                || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                return Color.white;
            }

            if (hex.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }

            return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f,
                ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }
    }
}
