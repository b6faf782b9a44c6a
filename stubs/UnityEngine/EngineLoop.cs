// The stand-in's own frame loop (not Unity API) with Unity's message dispatch by name, plus Unity's Time and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Runs the game one Step at a time, with exactly 0.02 s of game time per frame so runs repeat
    /// exactly, whereas Unity's frames follow the device's clock. Each frame, due delays and posted
    /// actions run first, then Start, FixedUpdate, Update, frame listeners, coroutines, LateUpdate,
    /// OnGUI and timed destroys, in that order.
    /// </summary>
    public static class EngineLoop
    {
        public const float FixedDeltaTime = 0.02f;
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static event Action FrameUpdate;
        public static event Action Resetting;
        public static string DataFolder
        {
            get
            {
                var d = Environment.GetEnvironmentVariable("DEADLYRUN_DATA");
                if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        static readonly object gate = new object();
        static List<Action> posted = new List<Action>();
        static readonly List<(float at, TaskCompletionSource<bool> tcs)> delays = new List<(float, TaskCompletionSource<bool>)>();
        internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
        static readonly LoopContext context = new LoopContext();
        static EngineLoop() => SynchronizationContext.SetSynchronizationContext(context);

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        public static void Post(Action action) { lock (gate) posted.Add(action); }

        public static Task Delay(float seconds)
        {
            var tcs = new TaskCompletionSource<bool>();
            lock (gate) delays.Add((Time.time + seconds, tcs));
            return tcs.Task;
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) StepOne(); }
        public static void RunFor(float seconds) => Step(Math.Max(1, (int)Math.Ceiling(seconds / FixedDeltaTime - 1e-4)));
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (int i = (int)Math.Ceiling(maxSeconds / FixedDeltaTime); ; i--)
            {
                if (condition()) return true;
                if (i <= 0) return false;
                StepOne();
            }
        }

        static void Safe(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static void StepOne()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            FrameCount++;
            Time.Advance();
            Input.BeginFrame();
            SceneManagement.SceneManager.ProcessPending();
            List<TaskCompletionSource<bool>> due;
            lock (gate) { due = delays.Where(d => Time.Reached(d.at)).Select(d => d.tcs).ToList(); delays.RemoveAll(d => Time.Reached(d.at)); }
            foreach (var t in due) t.TrySetResult(true);
            List<Action> actions;
            lock (gate) { actions = posted; posted = new List<Action>(); }
            foreach (var a in actions) Safe(a);
            Lifecycle.RunStarts();
            if (Time.timeScale > 0)
            {
                Lifecycle.Broadcast("FixedUpdate");
                Coroutine.Run(Coroutine.Phase.Fixed);
                Safe(() => Physics2D.Step(Time.deltaTime));
            }
            Lifecycle.RunStarts();
            Lifecycle.Broadcast("Update");
            Lifecycle.RunStarts(); // objects made during Update start before the tweens they made are stepped
            if (FrameUpdate != null) foreach (Action a in FrameUpdate.GetInvocationList()) Safe(a);
            Coroutine.Run(Coroutine.Phase.Normal);
            Lifecycle.Broadcast("LateUpdate");
            Lifecycle.Broadcast("OnGUI");
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            var now = pendingDestroys.Where(p => Time.Reached(p.at)).ToList();
            pendingDestroys.RemoveAll(p => Time.Reached(p.at));
            foreach (var p in now) Lifecycle.DestroyNow(p.obj);
            Input.EndFrame();
        }

        // Sends OnApplicationFocus(focused) and OnApplicationPause(!focused) to every active component, as a device does when the app leaves or regains the screen.
        public static void SetApplicationFocus(bool focused)
        {
            foreach (var go in GameObject.live.ToArray())
                if (go.activeInHierarchy) { EngineMessages.Send(go, "OnApplicationFocus", focused); EngineMessages.Send(go, "OnApplicationPause", !focused); }
        }

        public static void Reset()
        {
            foreach (var go in GameObject.live.ToArray()) if (go.transform.parentField == null) Lifecycle.DestroyNow(go);
            GameObject.live.Clear();
            pendingDestroys.Clear();
            lock (gate) { posted.Clear(); delays.Clear(); }
            Coroutine.all.Clear();
            FrameCount = 0;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Input.queued.Clear();
            Random.Reset();
            PlayerPrefs.Reset();
            SystemInfo.Reset();
            Application.Reset();
            Resources.Reset();
            SceneManagement.SceneManager.Reset();
            Resetting?.Invoke();
            SynchronizationContext.SetSynchronizationContext(context);
        }
    }

    // Unity-style messages by name (any access level), found on the component's class hierarchy and cached per type.
    internal static class EngineMessages
    {
        public static void Send(GameObject go, string method, params object[] args)
        {
            if (go == null) return;
            foreach (var c in go.components.ToArray())
                if (!c.destroyed && c.IsEnabled) Lifecycle.Call(c, method, args ?? new object[0]);
        }

        // Trigger and collision messages reach disabled MonoBehaviours too, as in Unity.
        public static void SendToDisabledToo(GameObject go, string method, object arg)
        {
            foreach (var c in go.components.ToArray())
                if (!c.destroyed) Lifecycle.Call(c, method, arg);
        }
    }

    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            if (m == null && argc > 0) m = FindMethod(type, name, 0);
            return cache[key] = m;
        }

        internal static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return;
            var r = Invoke(c, m, args);
            if (r is IEnumerator e && c is MonoBehaviour mb && !c.destroyed) mb.StartCoroutine(e);
        }

        static List<Component> Eligible(bool started)
        {
            var list = new List<Component>();
            foreach (var go in GameObject.live.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components) if (c.liveEnabled && c.started == started) list.Add(c);
            return list;
        }

        internal static void RunStarts()
        {
            for (int round = 0; round < 8; round++)
            {
                var list = Eligible(false);
                if (list.Count == 0) return;
                foreach (var c in list)
                    if (c.liveEnabled && !c.started && !c.destroyed) { c.started = true; Call(c, "Start"); }
            }
        }

        internal static void Broadcast(string name)
        {
            foreach (var c in Eligible(true))
            {
                if (!c.liveEnabled || c.destroyed) continue;
                var m = FindMethod(c.GetType(), name, 0);
                if (m != null && m.ReturnType == typeof(void)) Invoke(c, m, null);
            }
        }

        internal static void Refresh(GameObject go, Component only = null)
        {
            if (go == null || go.destroyed) return;
            if (only != null) { RefreshOne(only); return; }
            if (!go.activeInHierarchy)
                foreach (var co in Coroutine.all.ToArray()) if (co.owner.go == go && co.invoke == null) co.Stop();
            foreach (var c in go.components.ToArray()) RefreshOne(c);
            foreach (var child in go.tr.children.ToArray()) Refresh(child.go);
        }

        static void RefreshOne(Component c)
        {
            if (c.destroyed || c.go == null) return;
            if (c.go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                if (c.destroyed) return;
            }
            bool should = c.awoken && c.go.activeInHierarchy && c.IsEnabled;
            if (should && !c.liveEnabled) { c.liveEnabled = true; Call(c, "OnEnable"); }
            else if (!should && c.liveEnabled) { c.liveEnabled = false; Call(c, "OnDisable"); }
        }

        static void Collect(GameObject go, List<GameObject> list) { list.Add(go); foreach (var ch in go.tr.children) Collect(ch.go, list); }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.liveEnabled) { c.liveEnabled = false; Call(c, "OnDisable"); }
                foreach (var x in all) foreach (var c in x.components.ToArray()) if (c.awoken && !c.destroyed) { c.awoken = false; Call(c, "OnDestroy"); }
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                    GameObject.live.Remove(x);
                }
                foreach (var co in Coroutine.all.ToArray()) if (co.owner.destroyed) co.Stop();
                g.tr.parentField?.children.Remove(g.tr);
            }
            else if (o is Component c)
            {
                if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (c.liveEnabled) { c.liveEnabled = false; Call(c, "OnDisable"); }
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go?.components.Remove(c);
                foreach (var co in Coroutine.all.ToArray()) if (co.owner == c) co.Stop();
            }
            else o.destroyed = true;
        }
    }

    public static class Time
    {
        static double t, rt;
        public static float deltaTime { get; private set; } = EngineLoop.FixedDeltaTime;
        public static float time => (float)t;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Here this grows by exactly 0.02 per frame, even while timeScale is 0, and goes back to
        /// zero in EngineLoop.Reset, unlike Unity, which reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)rt;
        // Game-time deadlines are compared with a little slack, so 50 frames of 0.02 s make exactly 1 s.
        internal static bool Reached(float at) => t >= at - 1e-4;
        internal static bool RealReached(float at) => rt >= at - 1e-4;
        /// <summary>
        /// deltaTime is always 0.02 × timeScale, and FixedUpdate runs once per frame, unlike Unity,
        /// where Update sees the measured frame time and fixed steps follow accumulated game time.
        /// So at timeScale 0.5, Unity calls FixedUpdate about every other 0.02 s frame, while this
        /// stub calls it every frame with deltaTime 0.01.
        /// </summary>
        internal static void Advance() { deltaTime = EngineLoop.FixedDeltaTime * timeScale; t += (double)EngineLoop.FixedDeltaTime * timeScale; rt += EngineLoop.FixedDeltaTime; }
        internal static void Reset() { t = rt = 0; timeScale = 1; deltaTime = EngineLoop.FixedDeltaTime; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, S = 115, W = 119, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly List<KeyCode> queued = new List<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static void PressKey(KeyCode key) { lock (queued) queued.Add(key); }
        public static void Tap() => PressKey(KeyCode.Mouse0);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only button 0 is recognised and any other number always gives false, unlike Unity, which
        /// also reports the right and middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down.Contains(KeyCode.Mouse0);
        internal static void BeginFrame() { lock (queued) { foreach (var k in queued) down.Add(k); queued.Clear(); } }
        internal static void EndFrame() => down.Clear();
    }
}
