// Stand-in for DOTween (DOTween, the runner, TweenSettingsExtensions, TweenExtensions), headless: tweens advance on the engine stand-in's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return Add(new TweenerCore<float, float, FloatOptions>(duration, () => start = getter(), k => setter(start + (endValue - start) * k)));
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            int start = 0;
            return Add(new TweenerCore<int, int, NoOptions>(duration, () => start = getter(),
                k => setter((int)Math.Round(start + (endValue - start) * (double)k))));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k) =>
            new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);

        // Registers a new tween; (re)creates the runner, dropping old tweens when the engine destroyed it.
        internal static T Add<T>(T t) where T : Tween
        {
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        // One frame: tweens created during it wait for the next one.
        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.parent != null) continue;
                if (t.TargetDestroyed()) { t.killed = true; continue; }
                try { t.Goto(t.elapsed + dt); }
                catch (Exception e)
                {
                    t.killed = true;
                    Debug.LogWarning("[DOTween] a tween was killed after an error: " + e);
                }
            }
            tweens.RemoveAll(t => t.killed || t.parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.parent != null || !ReferenceEquals(t.target, target)) continue;
                if (complete) t.Complete(); else t.killed = true;
                n++;
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.started && t.parent == null) { t.loops = loops < 0 ? -1 : Math.Max(loops, 1); t.loopType = loopType; }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null) { t.ease = ease; t.overshoot = overshoot; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started && t.parent == null) t.delay = Math.Max(0, delay);
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && !s.started) s.Add(t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && !t.killed;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed || t.parent != null) return;
            if (complete) t.Complete(); else t.killed = true;
        }
    }
}

namespace DG.Tweening.Core
{
    // The hidden runner on "[DOTween]": advances every tween by the scaled frame time.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Every tween here advances on Update by scaled frame time. This stub has no SetUpdate,
        /// whereas DOTween can run tweens on late, fixed or unscaled time.
        /// </summary>
        void Update() => DOTween.Tick(Time.deltaTime);
    }
}
