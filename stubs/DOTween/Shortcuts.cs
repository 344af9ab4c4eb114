// Stand-in for DOTween's shortcut extensions (Transform, Camera, UI), headless: tweens advance on the engine stand-in's frames.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a TweenerCore whose startup closure reads the start value from the
    /// target when the tween first starts, and whose apply closure writes the value for the eased
    /// fraction k it is given. The tween is then registered through DOTween.Add, with the component
    /// as target so that DOKill and destroyed-target checks can find it. The axis and colour
    /// helpers read the current value again at each step, so axes or channels they don't tween keep
    /// up with other changes. A shake picks its random offsets once at startup and walks them with
    /// a linear ease.
    /// </summary>
    public static class ShortcutExtensions
    {
        // A tweener whose target is the component; getter/setter act on a Vector3 property.
        static TweenerCore<Vector3, Vector3, VectorOptions> V3(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float dur)
        {
            Vector3 start = default;
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(dur, () => start = get(), k => set(DOTween.Lerp(start, end, k)));
            t.target = target;
            return DOTween.Add(t);
        }

        // Tweens one axis (0 x, 1 y) of a Vector3 property, leaving the other axes as they are at each step.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Component target, Func<Vector3> get, Action<Vector3> set, int axis, float end, float dur)
        {
            float start = 0;
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(dur, () => start = axis == 0 ? get().x : get().y, k =>
            {
                var v = get();
                float x = start + (end - start) * k;
                set(axis == 0 ? new Vector3(x, v.y, v.z) : new Vector3(v.x, x, v.z));
            });
            t.target = target;
            return DOTween.Add(t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.position, v => target.position = v, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        // Rotates the world rotation by the shortest way on each Euler axis.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default, change = default;
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(duration, () =>
            {
                start = target.eulerAngles;
                change = new Vector3(DeltaAngle(start.x, endValue.x), DeltaAngle(start.y, endValue.y), DeltaAngle(start.z, endValue.z));
            }, k => target.rotation = Quaternion.Euler(start.x + change.x * k, start.y + change.y * k, start.z + change.z * k));
            t.target = target;
            return DOTween.Add(t);
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = default;
            return Shake(target, duration, strength, vibrato, randomness, fadeOut, () => start = target.localPosition,
                o => target.localPosition = start + o);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = default;
            return Shake(target, duration, strength, vibrato, randomness, fadeOut, () => start = target.localEulerAngles,
                o => target.localRotation = Quaternion.Euler(start + o));
        }

        // A path of random offsets (alternating sides, shrinking when fadeOut) walked linearly; offset 0 at both ends.
        static Tweener Shake(Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut,
            Action startup, Action<Vector3> applyOffset)
        {
            Vector3[] pts = null;
            var t = new TweenerCore<Vector3, Vector3[], VectorOptions>(duration, () =>
            {
                startup();
                int n = Math.Max(2, (int)(vibrato * duration) + 1);
                float rnd = Mathf.Clamp01(randomness / 180f);
                pts = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    float amp = (fadeOut ? 1f - (float)i / n : 1f) * ((i & 1) == 0 ? 1 : -1);
                    pts[i] = new Vector3(strength.x * amp * (1 - rnd * UnityEngine.Random.value),
                        strength.y * amp * (1 - rnd * UnityEngine.Random.value),
                        strength.z * amp * (1 - rnd * UnityEngine.Random.value));
                }
            }, k =>
            {
                k = k - (float)Math.Floor(k); // ignore Incremental
                float f = k * (pts.Length - 1);
                int i = Math.Min((int)f, pts.Length - 2);
                applyOffset(DOTween.Lerp(pts[i], pts[i + 1], f - i));
            });
            t.target = target;
            t.ease = Ease.Linear;
            return DOTween.Add(t);
        }

        // Adds the change of the eased offset at each step to localPosition, so other moves blend with it.
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 done = default;
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(duration, () => done = default, k =>
            {
                var now = DOTween.Lerp(default, byValue, k);
                target.localPosition = target.localPosition + (now - done);
                done = now;
            });
            t.target = target;
            return DOTween.Add(t);
        }

        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float start = 0;
            var t = new TweenerCore<float, float, FloatOptions>(duration, () => start = target.orthographicSize,
                k => target.orthographicSize = start + (endValue - start) * k);
            t.target = target;
            return DOTween.Add(t);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // UI (DOTween's UI module)
        static TweenerCore<Color, Color, ColorOptions> Col(Graphic target, Color end, bool alphaOnly, float duration)
        {
            Color start = default;
            var t = new TweenerCore<Color, Color, ColorOptions>(duration, () => start = target.color, k =>
            {
                var c = target.color;
                c.a = start.a + (end.a - start.a) * k;
                if (!alphaOnly)
                {
                    c.r = start.r + (end.r - start.r) * k;
                    c.g = start.g + (end.g - start.g) * k;
                    c.b = start.b + (end.b - start.b) * k;
                }
                target.color = c;
            });
            t.target = target;
            return DOTween.Add(t);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            Col(target, new Color(0, 0, 0, endValue), true, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) =>
            Col(target, new Color(0, 0, 0, endValue), true, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) =>
            Col(target, endValue, false, duration);
    }
}
