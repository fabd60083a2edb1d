// Stand-in for DOTween's shortcut extensions on Transform, Material, SpriteRenderer and any Component: each
// builds a tween on the object's own value with the object as target; DOKill kills by that target.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Create<Vector3, VectorOptions>(() => target.position, x => target.position = snapping ? Snap(x) : x, endValue, duration, DOTween.Lerp).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create<Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, endValue, duration, DOTween.Lerp).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.Create<Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, target.localScale, duration, DOTween.Lerp);
            t.custom = (start, p) =>
            {
                float swing = (float)Math.Sin(p * Math.PI * Math.Max(vibrato, 1)) * (1f - p);
                if (swing < 0f)
                {
                    swing *= Mathf.Clamp01(elasticity);
                }
                return p >= 1f ? start : DOTween.Lerp(start, start + punch, swing);
            };
            return t.SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
        {
            return DOTween.Create<Color, ColorOptions>(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration, DOTween.Lerp).SetTarget(target);
        }

        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration).SetTarget(target);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        internal static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
