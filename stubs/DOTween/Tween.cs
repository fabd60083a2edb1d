// Stand-in for DOTween's Tween, Tweener, TweenerCore and Sequence: a tween counts its own time (delay, loops,
// Restart/Yoyo/Incremental), eases its fraction, writes its value through the setter, sets the end value
// exactly at completion and fires OnUpdate/OnStepComplete/OnComplete; a sequence drives the tweens and
// callbacks placed on its timeline. DOTween's update hook advances them each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public object target;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool complete;
        internal bool started;
        internal bool delayDone;
        internal float delayElapsed;
        internal float position;
        internal int completedLoops;
        internal float sequenceTime;
        internal Sequence parent;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;

        // Delay plus every loop; an endless tween counts one loop (as a sequence child).
        internal float FullDuration
        {
            get { return delay + duration * Math.Max(loops, 1); }
        }

        internal void Step(float dt)
        {
            if (!active || complete)
            {
                return;
            }
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
                delayDone = true;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float total = duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;
            position = Math.Min(position + dt, total);
            bool done = position >= total;
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(position / duration);
            float inLoop = done ? duration : position - loop * duration;
            Apply(loop, inLoop);
            onUpdate?.Invoke();
            int nowCompleted = done ? Math.Max(loops, 1) : loop;
            while (completedLoops < nowCompleted && active)
            {
                completedLoops++;
                onStepComplete?.Invoke();
            }
            if (done && active)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && parent == null)
                {
                    active = false;
                }
            }
        }

        internal void CompleteNow()
        {
            if (!active || complete || loops < 0)
            {
                return;
            }
            delayDone = true;
            Step(float.PositiveInfinity);
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(int loop, float inLoop);

        // The eased fraction for a time inside a loop (Yoyo plays odd loops backwards, Incremental adds the loops done).
        internal float EasedFraction(int loop, float inLoop, out float raw)
        {
            raw = duration > 0f ? inLoop / duration : 1f;
            float t = loopType == LoopType.Yoyo && (loop & 1) == 1 ? 1f - raw : raw;
            float e = Easing.Evaluate(ease, t, overshoot);
            return loopType == LoopType.Incremental ? e + loop : e;
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal Tween tween;
            internal TweenCallback callback;
            internal float at;
        }

        private readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Add(Tween tween, TweenCallback callback, float at)
        {
            if (tween != null)
            {
                tween.parent = this;
                DOTween.Detach(tween);
                duration = Math.Max(duration, at + tween.FullDuration);
            }
            items.Add(new Item { tween = tween, callback = callback, at = at });
        }

        internal override void Apply(int loop, float inLoop)
        {
            // Loop 0 is always passed, so a sequence's Yoyo and Incremental loop types have no
            // effect and its children only ever step forward; a DOTween sequence plays Yoyo loops
            // backwards and replays its children on every loop.
            float t = duration > 0f ? EasedFraction(0, inLoop, out _) * duration : 0f;
            for (int i = 0; i < items.Count && active; i++)
            {
                Item item = items[i];
                if (t < item.at)
                {
                    continue;
                }
                if (item.tween == null)
                {
                    TweenCallback callback = item.callback;
                    // Clearing the callback makes it fire once for the whole life of the sequence,
                    // whereas DOTween fires sequence callbacks again on each loop.
                    item.callback = null;
                    callback?.Invoke();
                    continue;
                }
                Tween child = item.tween;
                float local = Math.Min(t - item.at, child.FullDuration);
                if (local > child.sequenceTime || !child.started)
                {
                    float dt = local - child.sequenceTime;
                    child.sequenceTime = local;
                    child.Step(dt);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue;
        public T2 endValue;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        // (start, end, eased fraction) -> value, unclamped so that Incremental loops run on.
        internal Func<T2, T2, float, T1> lerp;

        // Shakes and punches: (start, raw fraction) -> value, back at start when the fraction is 1.
        internal Func<T2, float, T1> custom;

        internal override void Startup()
        {
            startValue = (T2)(object)getter();
        }

        internal override void Apply(int loop, float inLoop)
        {
            float e = EasedFraction(loop, inLoop, out float raw);
            setter(custom != null ? custom(startValue, raw) : lerp(startValue, endValue, e));
        }
    }
}
