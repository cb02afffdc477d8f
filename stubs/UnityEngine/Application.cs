// Stand-in for the Unity engine (written from the game's calls): application, time, log and prefs.
// Host API:
//   Application.SetLevelName(string name)    what Application.loadedLevelName returns
//   Application.temporaryCachePath { set; }  the cache folder; by default the environment variable
//       UNITY_CACHE_PATH, else a new folder under the system temp folder for this process run
// Time.time and deltaTime move by Runtime.step per frame; realtimeSinceStartup is the real clock.
// PlayerPrefs keeps values in memory; Save (and Runtime.Reset) writes them to PlayerPrefs.json in
// the cache folder, where the first read after a start or a change of folder finds them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string _cache, _level = "";

        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string loadedLevelName { get { return _level; } }

        public static void SetLevelName(string name) { _level = name ?? ""; }

        public static string temporaryCachePath
        {
            get
            {
                if (_cache == null)
                {
                    var env = Environment.GetEnvironmentVariable("UNITY_CACHE_PATH");
                    _cache = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Path.GetTempPath(), "unity-cache-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                    Directory.CreateDirectory(_cache);
                }
                return _cache;
            }
            set
            {
                PlayerPrefs.Unload();
                _cache = value;
                Directory.CreateDirectory(value);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get { return (float)Runtime.time; } }
        public static float deltaTime { get { return Runtime.step; } }
        public static int frameCount { get { return Runtime.frame; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Runtime.log(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static bool _dirty;

        static string file { get { return Path.Combine(Application.temporaryCachePath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return values.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v;
            return values.TryGetValue(key, out v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetString(string key, string value) { values[key] = "s:" + value; _dirty = true; }

        public static void SetFloat(string key, float value) { values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); _dirty = true; }

        public static void DeleteKey(string key) { _dirty |= values.Remove(key); }

        public static void Save()
        {
            if (_values == null) return;
            File.WriteAllText(file, JsonSerializer.Serialize(_values));
            _dirty = false;
        }

        /// Writes unsaved values (as Unity does on quit) and forgets them, so the next read loads the file.
        internal static void Unload()
        {
            if (_dirty) Save();
            _values = null;
        }
    }
}
