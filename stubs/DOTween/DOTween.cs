// Stand-in for DOTween's engine (DOTween, DOVirtual): keeps the live tweens, advances them after the scripts'
// Update with scaled or unscaled time, kills those whose target was destroyed, and kills by target or id.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.StandIn;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create<float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            DOSetter<Color> alphaOnly = c =>
            {
                Color now = getter();
                now.a = c.a;
                setter(now);
            };
            Color end = new Color(0f, 0f, 0f, endValue);
            return Create<Color, ColorOptions>(getter, alphaOnly, end, duration, Lerp);
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            tweens.Add(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static TweenerCore<T, T, TOptions> Create<T, TOptions>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            where TOptions : struct, IPlugOptions
        {
            TweenerCore<T, T, TOptions> t = new TweenerCore<T, T, TOptions>();
            t.getter = getter;
            t.setter = setter;
            t.endValue = endValue;
            t.duration = duration;
            t.lerp = lerp;
            tweens.Add(t);
            return t;
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static void Detach(Tween t)
        {
            tweens.Remove(t);
        }

        [LoopHook(LoopPhase.Reset)]
        private static void Reset()
        {
            tweens.Clear();
        }

        [LoopHook(LoopPhase.Update)]
        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    // Only the tween's own timeScale applies here; DOTween also multiplies by its
                    // global DOTween.timeScale.
                    float dt = t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                    t.Step(dt * t.timeScale);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: an error inside a tween was caught and the tween killed: " + e);
                    t.active = false;
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.duration = delay;
            s.onStepComplete = callback;
            s.isIndependentUpdate = ignoreTimeScale;
            return s;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            TweenerCore<float, float, FloatOptions> t = DOTween.To(() => value, x => value = x, to, duration);
            t.onUpdate = () => onVirtualUpdate(value);
            return t;
        }
    }
}
