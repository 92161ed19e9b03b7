// Stand-in for the Unity engine: the phone's devices and platform services (Input, location, Screen, RemoteSettings, Analytics, Android calls) whose values the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27 }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, horizontalAccuracy;
    }

    /// <summary>The phone's location service; the host sets isEnabledByUser, status and lastData.</summary>
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; set; }
        public LocationInfo lastData { get; set; }
        internal void Reset() { isEnabledByUser = false; status = LocationServiceStatus.Stopped; lastData = default; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static LocationService location { get; } = new LocationService();
        /// <summary>True in the frame the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>Host: the key goes down in the current frame (the Back button is KeyCode.Escape).</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        /// <summary>Called by the engine at the end of each frame.</summary>
        internal static void ClearFrame() => down.Clear();
        internal static void Reset() { down.Clear(); location.Reset(); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Remote settings; the host sets a key with SetInt, which raises Updated.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";

        /// <summary>Host: sets the key, then raises Updated as a remote update would.</summary>
        public static void Set(string key, string value) { values[key] = value; Updated?.Invoke(); }
        internal static void Reset() { values.Clear(); Updated = null; }
    }

    /// <summary>Android Java calls: each is written to the log; objects handed back are stand-ins so chains work.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string description;
        AndroidJavaObject(string description, bool _) { this.description = description; }
        public AndroidJavaObject(string className, params object[] args) { description = className + "(" + Args(args) + ")"; }
        protected AndroidJavaObject(string className) { description = className; }

        public T GetStatic<T>(string fieldName)
        {
            string what = description + "." + fieldName;
            Debug.Log("Android: " + what);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what, true) : default;
        }
        public void Call(string methodName, params object[] args) => Debug.Log("Android: " + description + "." + methodName + "(" + Args(args) + ")");
        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android: " + description + "." + methodName + "(" + Args(args) + ")");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default;
        }

        static string Args(object[] args) => args == null ? "" : string.Join(", ", args.Select(a => a is int i && i > 0xFFFF ? "0x" + i.ToString("X") : a?.ToString() ?? "null"));
        public override string ToString() => description;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    internal static class Services
    {
        /// <summary>Called by Engine.Reset: device values, registered resources, remote settings and the PlayerPrefs cache back to their start.</summary>
        internal static void Reset()
        {
            Input.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.width = 1080; Screen.height = 1920; Screen.sleepTimeout = SleepTimeout.SystemSetting;
            RemoteSettings.Reset();
            Resources.Clear();
            PlayerPrefs.ClearCache();
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null || eventData.Count == 0 ? "" : " {" + string.Join(", ", eventData.Select(kv => kv.Key + ": " + kv.Value)) + "}";
            Debug.Log("Analytics: " + customEventName + data);
        }
    }
}
