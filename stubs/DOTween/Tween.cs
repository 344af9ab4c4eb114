// Stand-in for DOTween (Tween, Tweener, TweenerCore, delegates, enums, plugin options), headless: tweens advance on the engine stand-in's frames.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Linear, OutQuad,
        InExpo, OutExpo, InBack, OutBack
    }

    public abstract class Tween
    {
        const float Eps = 1e-4f;
        internal object target;
        internal float delay, duration;       // duration: one loop
        internal int loops = 1;               // -1 = infinite
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal TweenCallback onComplete, onUpdate;
        internal Sequence parent;
        internal bool killed, started, completed;
        internal float elapsed;               // time since creation, delay included

        internal float Full => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal virtual void Startup() { }
        internal abstract void Render(float t); // t: time after the delay, within 0..duration*loops

        // Moves the tween to an absolute time (delay included); fires OnUpdate and, on reaching the end, OnComplete.
        internal void Goto(float to)
        {
            float full = Full;
            if (to > full - Eps) to = full;
            if (to < 0) to = 0;
            if (started && to == elapsed) return;
            elapsed = to;
            if (to < delay && to < full)
            {
                if (started) Render(0); // rewound into the delay
                completed = false;
                return;
            }
            if (!started) { started = true; Startup(); }
            Render(Math.Max(0, to - delay));
            if (killed) return;
            bool reached = to >= full;
            if (!reached) completed = false;
            Call(onUpdate);
            if (killed || !reached || completed) return;
            completed = true;
            Call(onComplete);
            if (parent == null) killed = true;
        }

        internal void Complete()
        {
            if (loops >= 0)
            {
                Goto(Full);
                if (!completed) { completed = true; Call(onComplete); }
            }
            killed = true;
        }

        internal virtual bool TargetDestroyed() => target is UnityEngine.Object o && o == null;

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogError("[DOTween] error in a tween callback: " + e); }
        }

        // The eased fraction of a loop; Yoyo loops with an odd index play backwards; Incremental adds the loop index.
        internal float Eased(float t, out int loop)
        {
            if (duration <= 0) { loop = Math.Max(loops, 1) - 1; return Back(loop) ? 0 : 1; }
            loop = (int)(t / duration);
            float lt = t - loop * duration;
            if (loops >= 0 && loop >= loops) { loop = loops - 1; lt = duration; }
            float f = lt / duration;
            float k = EaseMath.Evaluate(ease, Back(loop) ? 1 - f : f, overshoot);
            return loopType == LoopType.Incremental ? k + loop : k;
        }

        internal bool Back(int loop) => loopType == LoopType.Yoyo && (loop & 1) == 1;
    }

    public abstract class Tweener : Tween { }

    static class EaseMath
    {
        public static float Evaluate(Ease e, float t, float s)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                default: return 1 - (1 - t) * (1 - t); // OutQuad
            }
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The value work is done by closures built by the factory (read start values, apply an eased fraction).
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal Action startup;
        internal Action<float> apply;

        internal TweenerCore(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() => startup?.Invoke();
        internal override void Render(float t) => apply(Eased(t, out _));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct NoOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
