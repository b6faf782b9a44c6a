// Stand-in for Unity's Application, Screen, SystemInfo, PlayerPrefs (a JSON file in the data folder) and Debug (standard output).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10, German = 15, Russian = 30, Spanish = 34, Ukrainian = 37, Unknown = 42 }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// Platform, language and version are fixed values here, not read from the device as in
        /// Unity.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0";
        /// <summary>
        /// Only logs and sets a flag for the loop; unlike Unity, the process does not exit here.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); EngineLoop.QuitRequested = true; }
        /// <summary>
        /// Only logs the URL; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        // The setter is the stand-in's own: a test (or DEADLYRUN_OFFLINE=1 at the start) takes the network away.
        public static NetworkReachability internetReachability { get; set; } = StartReachability();
        internal static void Reset() => internetReachability = StartReachability();
        static NetworkReachability StartReachability() => Environment.GetEnvironmentVariable("DEADLYRUN_OFFLINE") == "1"
            ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720, whatever the display.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        static string id, idFolder;
        public static string deviceUniqueIdentifier
        {
            get
            {
                var folder = EngineLoop.DataFolder;
                if (id != null && idFolder == folder) return id;
                var file = Path.Combine(folder, "device-id");
                // The identifier is a random id kept in a file in the data folder, so it changes
                // with the folder, unlike Unity's device-derived value.
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                idFolder = folder;
                return id = File.ReadAllText(file).Trim();
            }
        }
        internal static void Reset() => id = null;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> data;
        static string file;

        static Dictionary<string, JToken> Data
        {
            get
            {
                var f = Path.Combine(EngineLoop.DataFolder, "playerprefs.json");
                if (data != null && f == file) return data;
                file = f;
                data = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(f)) ?? new Dictionary<string, JToken>() : new Dictionary<string, JToken>();
                return data;
            }
        }
        internal static void Reset() => data = null;

        /// <summary>
        /// Every set writes the whole file at once, where Unity writes PlayerPrefs on Save or on
        /// quit.
        /// </summary>
        static void Set(string key, JToken v) { Data[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() => File.WriteAllText(Path.Combine(EngineLoop.DataFolder, "playerprefs.json"), JsonConvert.SerializeObject(Data, Formatting.Indented));
    }

    public static class Debug
    {
        static void Write(string kind, object message) { lock (typeof(Debug)) Console.WriteLine(kind + message); }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogWarning(object message, Object context) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogError(object message, Object context) => Write("[Error] ", message);
        public static void LogException(Exception exception) => Write("[Exception] ", exception);
        /// <summary>
        /// The drawing calls do nothing here; Unity draws in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }
}
