// Stand-in for DOTween's extension methods: the DOxxx shortcuts on engine components, TweenExtensions and TweenSettingsExtensions.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Builds tweens for transforms, UI graphics, sprites and canvas groups, each from a getter, a
    /// setter and an end value passed to TweenEngine.Make. It also adds kill and complete calls,
    /// and chained settings such as delay, ease, loops, relative and From, which write fields on
    /// the tween before it starts.
    /// </summary>
    public static class ShortcutExtensions
    {
        static Tweener Make(object target, Func<V4> get, Action<V4> set, V4 by, float duration) => TweenEngine.Make(target, get, set, by, duration);

        static Tweener Blend(Transform t, Action<V4> add, V4 by, float duration)
        {
            var tw = Make(t, null, add, by, duration);
            tw.blend = true;
            return tw;
        }

        static Tweener Rotate(Transform t, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            // Only LocalAxisAdd adds to the current rotation. WorldAxisAdd is treated like Fast
            // and tweens to absolute angles, unlike DOTween, which adds the rotation around world
            // axes.
            if (mode == RotateMode.LocalAxisAdd) return Blend(t, v => t.Rotate(v.V3), endValue, duration);
            var tw = Make(t, () => local ? t.localEulerAngles : t.eulerAngles,
                v => { if (local) t.localEulerAngles = v.V3; else t.eulerAngles = v.V3; }, endValue, duration);
            tw.angles = true;
            return tw;
        }

        // A decaying oscillation around the start value that ends back on it.
        static Tweener Punch(Tweener tw, V4 punch, int vibrato, float elasticity)
        {
            tw.shape = (w, e) =>
            {
                float s = MathF.Sin(e * MathF.PI * vibrato);
                return w.start + punch * ((s < 0 ? s * elasticity : s) * (1 - e));
            };
            return tw;
        }

        static Vector3 LocalY(Transform t, float y) => new Vector3(t.localPosition.x, y, t.localPosition.z);

        /// <summary>
        /// snapping is ignored here and in every other shortcut that takes it, unlike DOTween,
        /// which then rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, () => target.position, v => target.position = v.V3, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v.x, target.position.z), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Make(target, () => target.localPosition, v => target.localPosition = v.V3, endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Make(target, () => target.localPosition.y, v => target.localPosition = LocalY(target, v.x), endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v.V2, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Make(target, () => target.localScale, v => target.localScale = v.V3, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, endValue, duration, mode, true);

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => Blend(target, v => target.position += v.V3, byValue, duration);

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => Blend(target, v => target.localPosition += v.V3, byValue, duration);

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => Blend(target, v => target.Rotate(v.V3), byValue, duration);

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
            => Punch(Make(target, () => target.localPosition, v => target.localPosition = v.V3, default, duration), punch, vibrato, elasticity);

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v.V3, default, duration), punch, vibrato, elasticity);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(Make(target, () => target.localScale, v => target.localScale = v.V3, default, duration), punch, vibrato, elasticity);

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => target.DOShakeRotation(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);

        // Random offsets (vibrato per second) that fade out and end back on the start rotation.
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is ignored, and each offset is a fresh random value on every axis, unlike
            // DOTween, where randomness sets how far the shake direction may vary.
            int n = Math.Max(2, (int)(vibrato * duration));
            var pts = new V4[n + 1];
            for (int i = 1; i < n; i++)
                pts[i] = new V4(strength.x * R(), strength.y * R(), strength.z * R()) * (fadeOut ? 1 - (float)i / n : 1);
            var tw = Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v.V3, default, duration);
            tw.shape = (w, e) =>
            {
                float f = Math.Clamp(e, 0, 1) * n;
                int i = Math.Min((int)f, n - 1);
                return w.start + pts[i] + (pts[i + 1] - pts[i]) * (f - i);
            };
            return tw;
        }

        static float R() => UnityEngine.Random.Range(-1f, 1f);

        // Walks the points one after the other at an even speed, from the position the tween starts at.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, so a CatmullRom path
            // still moves in straight segments, unlike DOTween, which curves it.
            var tw = Make(target, () => target.position, v => target.position = v.V3, default, duration);
            tw.shape = (w, e) =>
            {
                float total = 0;
                V4 prev = w.start;
                foreach (var p in path) { total += ((V4)p - prev).Length; prev = p; }
                float d = e * total;
                prev = w.start;
                foreach (var p in path)
                {
                    V4 q = p;
                    float l = (q - prev).Length;
                    if (d <= l && l > 0) return prev + (q - prev) * (d / l);
                    d -= l;
                    prev = q;
                }
                return prev;
            };
            return tw;
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Make(target, () => target.color, v => target.color = v.C, endValue, duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v.x), endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => Make(target, () => target.color, v => target.color = v.C, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Make(target, () => target.color.a, v => target.color = WithAlpha(target.color, v.x), endValue, duration);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => Make(target, () => target.alpha, v => target.alpha = v.x, endValue, duration);

        static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        public static int DOKill(this Component target, bool complete = false) => TweenEngine.Each(target, t => t.DoKill(complete));

        public static int DOComplete(this Component target, bool withCallbacks = false) => TweenEngine.Each(target, t => t.DoComplete(withCallbacks));
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => t != null && t.active;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.active) t.DoKill(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, new CallbackTween { onComplete = callback });
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t);

        // The current value becomes the end, the given one the start, and the target jumps there at once.
        public static T From<T>(this T t) where T : Tweener
        {
            if (t.started || t.isFrom) return t;
            t.isFrom = true;
            t.end = t.get();
            t.ApplyFrom();
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.curve = animCurve;
            if (animCurve == null) t.ease = Ease.Linear;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t) where T : Tween => t.SetRelative(true);

        // On a From tween the start becomes current value + given value (the target jumps there).
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t.started) return t;
            t.relative = isRelative;
            if (t is Tweener w && w.isFrom) w.ApplyFrom();
            return t;
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            if (!t.started) t.speedBased = isSpeedBased;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
    }
}
