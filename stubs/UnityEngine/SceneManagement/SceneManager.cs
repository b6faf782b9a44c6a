// Stand-in for Unity's SceneManager (scenes are built by the host's SceneCatalog; loads happen at the start of the next frame), and the stand-in's own SceneCatalog.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scenes exist only as build callbacks registered here by name. The load calls only queue
    /// requests, and ProcessPending runs them in order. A Single load first destroys every root
    /// object outside DontDestroyOnLoad. While a build runs, SceneForNewObjects names that scene,
    /// and an exception from a build is logged, not thrown.
    /// </summary>
    public static class SceneCatalog
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static void Register(string sceneName, Action build) => scenes[sceneName] = build;
        public static void Clear() => scenes.Clear();
        internal static bool TryGet(string sceneName, out Action build) => scenes.TryGetValue(sceneName, out build);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        static string active = "", building;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static string SceneForNewObjects => building ?? active;
        internal static string ActiveSceneName => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => pending.Add((sceneName, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        public static bool UnloadScene(string sceneName)
        {
            var roots = GameObject.live.Where(g => g.transform.parentField == null && g.scene == sceneName).ToArray();
            foreach (var g in roots) Lifecycle.DestroyNow(g);
            return roots.Length > 0;
        }

        internal static void ProcessPending()
        {
            var list = pending.ToArray();
            pending.Clear();
            foreach (var (name, mode, op) in list)
            {
                Load(name, mode);
                if (op != null) op.isDone = true;
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (!SceneCatalog.TryGet(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in GameObject.live.ToArray())
                    if (!g.destroyed && g.transform.parentField == null && g.scene != DontDestroyScene) Lifecycle.DestroyNow(g);
                active = name;
            }
            Debug.Log($"Scene loaded: {name} ({mode})");
            building = name;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = null; }
        }

        internal static void Reset() { pending.Clear(); active = ""; building = null; }
    }
}
