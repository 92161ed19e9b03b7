// Stand-in for the Unity engine: Application, PlayerPrefs and SystemInfo (persistent data folder, preferences, device id).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>PERSISTENT_DATA_PATH when set (read at each access), else a per-user folder that lasts between runs.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // Unity fixes this path by platform and product, while here an environment
                // variable can move it at any time, and the folder is created on every read.
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PinQuest");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>Set by the host; ReachableViaLocalAreaNetwork by default.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// The URL is only logged here, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit() => Engine.RequestQuit();

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    /// <summary>Kept in PlayerPrefs.json in persistentDataPath, written at each change; reloaded when that folder changes.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> cache;
        static string cacheFolder;

        static Dictionary<string, object> Data
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (cache != null && cacheFolder == folder) return cache;
                cacheFolder = folder;
                cache = new Dictionary<string, object>();
                string file = Path.Combine(folder, "PlayerPrefs.json");
                if (File.Exists(file))
                {
                    try
                    {
                        foreach (var kv in JObject.Parse(File.ReadAllText(file)))
                            cache[kv.Key] = kv.Value.Type == JTokenType.Integer ? (int)kv.Value.Value<long>()
                                : kv.Value.Type == JTokenType.Float ? (float)kv.Value.Value<double>() : (object)kv.Value.ToString();
                    }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message); }
                }
                return cache;
            }
        }

        /// <summary>
        /// Every set writes the whole file here, while Unity writes PlayerPrefs to disk on Save or
        /// at quit.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            var data = Data;
            File.WriteAllText(Path.Combine(cacheFolder, "PlayerPrefs.json"), JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        internal static void ClearCache() { cache = null; cacheFolder = null; }
    }

    public static class SystemInfo
    {
        /// <summary>A GUID kept in device-id.txt in persistentDataPath: stable per folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device-id.txt");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                // Here a GUID stored per data folder stands in for Unity's hardware-based
                // identifier, so a new folder gives a new value.
                string made = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, made);
                return made;
            }
        }
    }
}
