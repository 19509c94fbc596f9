// Part of a plain stand-in for the Unity engine: Time, Debug, Application, Screen, PlayerPrefs and Input.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>A fixed frame time, so that runs repeat.</summary>
        public const float FrameTime = 1f / 60f;
        internal static bool inFixedStep;
        static float scale = 1;
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
        public static float unscaledDeltaTime => FrameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : FrameTime * scale;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => 0.02f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void BeginFrame() { frameCount++; time += FrameTime * scale; unscaledTime += FrameTime; }
        internal static void ResetClock() { frameCount = 0; time = unscaledTime = 0; scale = 1; fixedDeltaTime = 0.02f; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine(e);
    }

    public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        /// <summary>The folder the game runs from; StreamingAssets lies there.</summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>The run's data folder: GAME_HOME, or a folder beside the program.</summary>
        public static string persistentDataPath
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("GAME_HOME");
                if (string.IsNullOrEmpty(home)) home = Path.Combine(dataPath, "GameHome");
                Directory.CreateDirectory(home);
                return Path.GetFullPath(home).TrimEnd('/', '\\');
            }
        }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The host sees the request and ends its loop.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; }
        /// <summary>Opening a page is left to the user: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    /// <summary>Kept in memory; written to PlayerPrefs.json in the data folder by Save() and when the program quits.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }
        /// <summary>Forgets what was read, so the next read comes from the file (a new run, or a test's new GAME_HOME).</summary>
        public static void Reload() => values = null;
        static void Set(string key, object v) => Values[key] = v;
        public static void SetString(string key, string v) => Set(key, v);
        public static void SetFloat(string key, float v) => Set(key, (double)v);
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) && v is string s ? s : def;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out var v) && (v is double || v is long) ? Convert.ToSingle(v) : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            if (values == null) return;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
