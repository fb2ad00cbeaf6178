// Stands in for Unity (UnityEngine): Time, Input, Application, PlayerPrefs, Debug, WWW, the Android
// bridge, settings holders, and the built-in components the game touches (held values only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame step (scaled).</summary>
        public static float deltaTime => EngineHost.deltaTime;
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        /// <summary>Real seconds since the start.</summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode { Escape = 27, Alpha1 = 49, Alpha2 = 50, Alpha9 = 57, Q = 113 }

    /// <summary>Set by the host: the mouse position and key presses.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key) => next.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(next); next.Clear(); }
        internal static void Clear() { down.Clear(); next.Clear(); mousePosition = Vector3.zero; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer,
        WebGLPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM, WP8Player, TizenPlayer, PSP2, PS3, PS4,
        XBOX360, XboxOne, SamsungTVPlayer, WiiU, tvOS
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>The folder named by GAME_DATA_PATH (default ~/.game-data), created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Settable here so a host or test can simulate going offline; in Unity this property is
        /// read-only and reports the device's real connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Only prints the address; Unity opens it in the system browser or the app that handles
        /// it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>False: this platform has no advertising identifier (the callback is not called).</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;
    }

    /// <summary>Kept in the file PlayerPrefs.json in persistentDataPath: read on first use (again after
    /// EngineHost.Reset), written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values => values ??= System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
        internal static void Unload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
    }

    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Writes to standard output exactly as Log does, so nothing marks the message as an error,
        /// unlike Unity, which logs it at error level.
        /// </summary>
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
    }

    /// <summary>Reads file:// addresses and local paths at once; there is no network.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "no network in this host";
            else if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = "file not found: " + path;
        }
        /// <summary>
        /// Always true because the constructor has already read the file or set the error; Unity's
        /// WWW loads in the background and is not done at first.
        /// </summary>
        public bool isDone => true;
        public string error { get; }
        public byte[] bytes { get; }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public void Dispose() { }
    }

    /// <summary>The Android Java bridge: java.util.Locale answers with this machine's culture; other calls give defaults.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T Get<T>(string fieldName) => default;
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T GetStatic<T>(string fieldName) => default;
        public void Dispose() { }

        T Answer<T>(string methodName)
        {
            string[] culture = (string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentCulture.Name) ? "en-US" : System.Globalization.CultureInfo.CurrentCulture.Name).Split('-');
            object answer = "java.util.Locale" != className ? null
                : "getDefault" == methodName ? new AndroidJavaObject(className)
                : "getLanguage" == methodName ? culture[0]
                : "getCountry" == methodName ? culture[culture.Length - 1] : null;
            return answer is T t ? t : default;
        }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public delegate void AndroidJavaRunnable();

    public enum AnisotropicFiltering { Enable }
    public static class QualitySettings
    {
        public static int pixelLightCount { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowDistance { get; set; }
        public static int vSyncCount { get; set; }
    }
    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
    public static class Screen
    {
        /// <summary>
        /// Settable, and 720 by 1280 until a host changes it; in Unity these are read-only and give
        /// the real screen or window size in pixels.
        /// </summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }
    public static class SystemInfo
    {
        /// <summary>
        /// Always the fixed text "PC"; Unity reports the model of the device it runs on.
        /// </summary>
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
    }

    public class AsyncOperation : YieldInstruction { }

    // ---- built-in components and assets: held values ----

    public class Texture : Object { }
    public class Texture2D : Texture { }
    [Serializable]
    public class Sprite : Object
    {
        [field: SerializeField] public Texture2D texture { get; set; }
    }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingOrder { get; set; }
        /// <summary>Centered on the object's position (art has no size here).</summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
        public void Stop() { }
    }

    /// <summary>Plays nothing, so it is never alive.</summary>
    public class ParticleSystem : Component
    {
        public bool IsAlive(bool withChildren) => false;
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider { }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    /// <summary>A screen point is a world point.</summary>
    public class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera; made at once if the scene has none.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
                // If no enabled camera is tagged MainCamera, this builds a new one on every call
                // instead of returning null as Unity does, so repeated calls can add several
                // cameras.
                return new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
    }
}
