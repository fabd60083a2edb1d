// Stand-in for DOTween's UI module: fades and colours on CanvasGroup and uGUI graphics (Image, RawImage...),
// anchored-position moves and shakes on RectTransform, each with the object as target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Create<Color, ColorOptions>(() => target.color, x => target.color = x, endValue, duration, DOTween.Lerp).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Create<Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = snapping ? (Vector2)ShortcutExtensions.Snap(x) : x, endValue, duration, DOTween.Lerp).SetTarget(target);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            TweenerCore<Vector2, Vector2, VectorOptions> t = DOTween.Create<Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = snapping ? (Vector2)ShortcutExtensions.Snap(x) : x, target.anchoredPosition, duration, DOTween.Lerp);
            // The randomness argument is ignored here: each of the vibrato steps gets its own
            // angle from a Random seeded by vibrato and duration, so equal arguments give the same
            // shake; DOTween uses randomness to limit how far the angle changes between shakes.
            System.Random random = new System.Random(vibrato * 7919 + (int)(duration * 1000));
            int shakes = Math.Max(vibrato, 1);
            float[] angles = new float[shakes];
            for (int i = 0; i < shakes; i++)
            {
                angles[i] = (float)(random.NextDouble() * Math.PI * 2);
            }
            t.custom = (start, p) =>
            {
                if (p >= 1f)
                {
                    return start;
                }
                float angle = angles[Math.Min((int)(p * shakes), shakes - 1)];
                float size = fadeOut ? 1f - p : 1f;
                return new Vector2(start.x + (float)Math.Cos(angle) * strength.x * size, start.y + (float)Math.Sin(angle) * strength.y * size);
            };
            return t.SetTarget(target);
        }
    }
}
