// Stand-in for DOTween (Demigiant, namespace DG.Tweening): tweens, sequences, eases and DOTween/DOVirtual,
// a small engine that ticks every tween once per frame on EngineLoop.FrameUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, OutCubic, InQuart, OutQuart, InExpo, OutExpo, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, Sidescroller2D }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, waited, pos;
        internal int loops = 1, stepsDone;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool active = true, started, independent, relative, speedBased, quiet;
        internal TweenCallback onComplete, onStep;
        internal Sequence parent;

        internal Tween() { }
        internal float Full => delay + duration * Math.Max(loops, 1);
        internal virtual void Startup() { }
        internal abstract void Apply(float eased, bool done);

        // As DOTween's safe mode: an error inside a callback is logged and the tween goes on.
        static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Step(float dt)
        {
            if (!active) return;
            if (target is UnityEngine.Object o && o == null) { active = false; return; } // target destroyed: stop silently
            if (waited < delay) { waited += dt; if (waited < delay) return; dt = waited - delay; }
            if (!started) { started = true; Startup(); }
            Goto(pos + dt);
        }

        // Moves to position p (time after the delay, across loops); fires step and complete callbacks.
        internal void Goto(float p)
        {
            pos = p;
            bool done = loops >= 0 && (duration <= 0 || p >= duration * loops);
            int cycles = done ? loops : duration > 0 ? (int)(p / duration) : stepsDone + 1;
            float t = done ? (loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1) : duration > 0 ? p / duration - cycles : 1;
            if (!done && loopType == LoopType.Yoyo && cycles % 2 == 1) t = 1 - t;
            Apply(curve != null ? curve.Evaluate(t) : Eval(ease, t), done);
            while (stepsDone < cycles && active) { stepsDone++; Safe(onStep); }
            if (done && active) { active = false; Safe(onComplete); }
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || loops < 0) return; // infinite loops never complete
            waited = delay;
            if (!started) { started = true; Startup(); }
            quiet = !withCallbacks;
            Goto(duration * loops);
            quiet = false;
        }

        internal virtual void DoKill(bool complete) { if (complete) DoComplete(false); active = false; }

        internal static float Eval(Ease e, float t)
        {
            const float s = 1.70158f;
            float u = t - 1;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
                case Ease.OutCubic: return u * u * u + 1;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - u * u * u * u;
                case Ease.InExpo: return t <= 0 ? 0 : MathF.Pow(2, 10 * u);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - MathF.Pow(2, -10 * t);
                case Ease.OutBack: return u * u * ((s + 1) * u + s) + 1;
                case Ease.OutBounce:
                    const float k = 7.5625f, d = 2.75f;
                    if (t < 1 / d) return k * t * t;
                    if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
                    t -= 2.625f / d; return k * t * t + 0.984375f;
                default: return t * (2 - t); // Unset: DOTween's default ease, OutQuad
            }
        }
    }

    // A value tween: get/set work on a V4 holding the float, vector or colour.
    public abstract class Tweener : Tween
    {
        internal Func<V4> get;
        internal Action<V4> set;       // for blendable tweens: adds the change since the last frame
        internal V4 start, end, by, last;
        internal bool blend, angles, isFrom;
        internal Func<Tweener, float, V4> shape; // punch, shake, path: value from start and eased time

        internal Tweener() { }

        internal override void Startup()
        {
            if (blend) { start = default; end = by; }
            else if (!isFrom) { start = get(); end = relative ? start + by : by; }
            if (angles && !relative) end = start + (end - start).Angles();
            if (speedBased) SpeedToDuration();
        }

        void SpeedToDuration() { float d = (end - start).Length; duration = duration > 0 ? d / duration : 0; }

        internal void ApplyFrom() { start = relative ? end + by : by; set(start); }

        internal override void Apply(float e, bool done)
        {
            var v = shape != null ? shape(this, e) : start + (end - start) * e;
            if (blend) { set(v - last); last = v; } else set(v);
        }

        public Tweener ChangeEndValue(object newEndValue, float newDuration = -1, bool snapStartValue = false)
        {
            by = end = V4.Of(newEndValue);
            relative = false;
            if (started && snapStartValue) start = get();
            if (newDuration > 0) duration = newDuration;
            if (started)
            {
                if (speedBased && newDuration > 0) SpeedToDuration();
                pos = 0; stepsDone = 0;
            }
            return this;
        }
    }

    internal sealed class TweenerCore : Tweener { }

    // A callback placed in a sequence: fires its onComplete when the sequence reaches it.
    internal sealed class CallbackTween : Tween { internal override void Apply(float e, bool done) { } }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        float time;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t)
        {
            t.parent = this;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.Full);
            return this;
        }

        internal override void Apply(float e, bool done)
        {
            float from = time;
            time = e * duration;
            foreach (var (at, t) in items.ToArray())
                if (t.active && time >= at && !(quiet && t is CallbackTween)) t.Step(time - Math.Max(from, at));
            if (!done) return;
            foreach (var (_, t) in items.ToArray())
                if (t.active) { if (quiet && t is CallbackTween) t.active = false; else t.DoComplete(true); }
        }

        internal override void DoKill(bool complete)
        {
            base.DoKill(complete);
            foreach (var (_, t) in items) t.active = false;
        }
    }

    internal static class TweenEngine
    {
        static readonly List<Tween> all = new List<Tween>();

        static TweenEngine()
        {
            EngineLoop.FrameUpdate += Tick;
            EngineLoop.Resetting += () => { foreach (var t in all) t.active = false; all.Clear(); };
        }

        internal static T Add<T>(T t) where T : Tween { all.Add(t); return t; }

        static void Tick()
        {
            // Tweens set to ignore timeScale advance by EngineLoop.FixedDeltaTime on each tick
            // here. DOTween uses Time.unscaledDeltaTime for them.
            float dt = Time.deltaTime, unscaled = EngineLoop.FixedDeltaTime;
            foreach (var t in all.ToArray())
                if (t.active && t.parent == null)
                    try { t.Step(t.independent ? unscaled : dt); }
                    catch (Exception e) { t.active = false; Debug.LogException(e); }
            all.RemoveAll(t => !t.active || t.parent != null);
        }

        // Runs act on every running top-level tween whose target or id is key; gives their count.
        internal static int Each(object key, Action<Tween> act)
        {
            int n = 0;
            foreach (var t in all.ToArray())
                if (t.active && t.parent == null && (ReferenceEquals(t.target, key) || (t.id != null && t.id.Equals(key)))) { n++; act?.Invoke(t); }
            return n;
        }

        // Kills every running top-level tween; gives their count.
        internal static int KillAll(bool complete)
        {
            int n = 0;
            foreach (var t in all.ToArray())
                if (t.active && t.parent == null) { n++; t.DoKill(complete); }
            return n;
        }

        internal static Tweener Make(object target, Func<V4> get, Action<V4> set, V4 by, float duration)
            => Add(new TweenerCore { target = target, get = get, set = set, by = by, duration = duration });
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenEngine.Make(null, () => getter(), v => setter(v.x), endValue, duration);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => setter(v = x), endValue, duration);
        }

        public static Sequence Sequence() => TweenEngine.Add(new Sequence());
        public static int Complete(object targetOrId, bool withCallbacks = false) => TweenEngine.Each(targetOrId, t => t.DoComplete(withCallbacks));
        /// <summary>
        /// The alsoCheckIfIsPlaying argument is ignored here, so any running tween counts. In
        /// DOTween, passing true counts only tweens that are playing and not paused.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => TweenEngine.Each(targetOrId, null) > 0;
        public static int KillAll(bool complete = false) => TweenEngine.KillAll(complete);
    }

    public static class DOVirtual
    {
        // As in DOTween, a delayed call is a sequence whose every loop end fires the callback; it ignores Time.timeScale by default.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => TweenEngine.Add(new Sequence { duration = delay, onStep = callback, independent = ignoreTimeScale });

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => DOTween.To(x => onVirtualUpdate(x), from, to, duration);
    }

    // Any tweened value as four floats: float (x), Vector2, Vector3, Color (r, g, b, a).
    internal struct V4
    {
        public float x, y, z, w;
        public V4(float x, float y = 0, float z = 0, float w = 0) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static V4 operator +(V4 a, V4 b) => new V4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static V4 operator -(V4 a, V4 b) => new V4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static V4 operator *(V4 a, float k) => new V4(a.x * k, a.y * k, a.z * k, a.w * k);
        public static implicit operator V4(float f) => new V4(f);
        public static implicit operator V4(Vector2 v) => new V4(v.x, v.y);
        public static implicit operator V4(Vector3 v) => new V4(v.x, v.y, v.z);
        public static implicit operator V4(Color c) => new V4(c.r, c.g, c.b, c.a);
        public float Length => MathF.Sqrt(x * x + y * y + z * z + w * w);
        public Vector2 V2 => new Vector2(x, y);
        public Vector3 V3 => new Vector3(x, y, z);
        public Color C => new Color(x, y, z, w);
        static float A(float d) => d - 360 * MathF.Round(d / 360);
        public V4 Angles() => new V4(A(x), A(y), A(z)); // each angle change by the shortest way

        public static V4 Of(object o) => o switch
        {
            float f => f, int i => i, Vector2 v => v, Vector3 v => v, Color c => c,
            _ => throw new ArgumentException("DOTween stand-in: can't tween a " + o?.GetType().Name)
        };
    }
}
