// Stand-in for Unity's static services: Time (a fixed 1/60 s step), Debug (one line per log), Application (an
// Android player whose folders lie under one data folder), Screen (1080 x 1920 portrait), SystemInfo, PlayerPrefs
// (kept in a JSON file in the data folder) and the attributes the scripts carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        internal static float levelLoadTime;
        /// <summary>
        /// smoothDeltaTime gives the raw deltaTime in this stub, while Unity returns a smoothed
        /// average over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// fixedTime equals time here; in Unity it is the time at which the latest FixedUpdate
        /// started, so it steps apart from time.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>
        /// Advance never caps deltaTime with this value, whereas Unity clamps each frame's
        /// deltaTime to maximumDeltaTime.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
        internal static void Reset() { scale = 1f; time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Always false here; Unity returns true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static TextWriter output = Console.Out;
        static void Write(LogType type, string text)
        {
            // Messages other than plain logs get a text prefix here, which Unity's console does
            // not add to the message.
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            output.WriteLine(prefix + text);
            output.Flush();
            Application.RaiseLog(text, Environment.StackTrace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message == null ? "Null" : message.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message == null ? "Null" : message.ToString());
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message == null ? "Null" : message.ToString());
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message?.ToString()); }
        /// <summary>
        /// The draw calls do nothing in this stub; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Empty here; Unity pauses the Editor.
        /// </summary>
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, tvOS = 31 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        static string dataFolder = Path.GetFullPath("playerdata");

        // The player sets the data folder and the player settings of the build.
        public static void Configure(string folder, string appVersion, string bundleId, string product)
        {
            dataFolder = Path.GetFullPath(folder);
            version = appVersion; identifier = bundleId; productName = product;
            PlayerPrefs.Load();
        }
        public static string dataFolderPath => dataFolder;
        static string Dir(string sub) { string p = Path.Combine(dataFolder, sub); Directory.CreateDirectory(p); return p; }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static bool isConsolePlatform => false;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; private set; } = "1.0";
        public static string identifier { get; private set; } = "com.company.product";
        public static string bundleIdentifier => identifier;
        public static string productName { get; private set; } = "product";
        public static string companyName => "company";
        public static string unityVersion => "2017.4.0f1";
        public static string persistentDataPath => Dir("files");
        public static string temporaryCachePath => Dir("cache");
        public static string dataPath => Dir("data");
        public static string streamingAssetsPath => Dir("data/StreamingAssets");
        public static SystemLanguage systemLanguage
        {
            // Derived here from the first word of the current culture's English name, for example
            // "English (United States)" gives English, with English for any unmatched name; Unity
            // reads the device's language instead.
            get { return Enum.TryParse(CultureInfo.CurrentCulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English; }
        }
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only logs the URL; Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("[device] open URL " + url); }
        /// <summary>
        /// Sets a flag for the engine loop instead of ending the process; Unity closes the player.
        /// </summary>
        public static void Quit() { Debug.Log("[device] quit"); EngineLoop.quitRequested = true; }
        internal static void RaiseLog(string text, string stack, LogType type)
        {
            logMessageReceived?.Invoke(text, stack, type);
            logMessageReceivedThreaded?.Invoke(text, stack, type);
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        /// <summary>
        /// The size stays 1080 x 1920 whatever orientation is set, while Unity swaps width and
        /// height when the device turns to landscape.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// safeArea always covers the full screen here; Unity reports the area clear of notches and
        /// rounded corners on such devices.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => "Android OS (stand-in on " + System.Runtime.InteropServices.RuntimeInformation.OSDescription + ")";
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        // Stable for one data folder, as a device's id is stable for one install.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string f = Path.Combine(Application.dataFolderPath, "device-id");
                if (!File.Exists(f)) { Directory.CreateDirectory(Application.dataFolderPath); File.WriteAllText(f, Guid.NewGuid().ToString("N")); }
                return File.ReadAllText(f).Trim();
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();
        static string FilePath => Path.Combine(Application.dataFolderPath, "PlayerPrefs.json");

        internal static void Load()
        {
            values = new Dictionary<string, JsonElement>();
            if (File.Exists(FilePath))
                values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.dataFolderPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
        }
        static void Set(string key, object v) { values[key] = JsonSerializer.SerializeToElement(v); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) =>
            values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.Number && !e.TryGetInt32(out _) ? e.GetSingle() : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) =>
            values.TryGetValue(key, out var e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) => values.Remove(key);
        public static void DeleteAll() => values.Clear();
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
        public RequireComponent(Type a, Type b, Type c) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
    }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        /// <summary>
        /// The load type is dropped, so the attribute has no loadType to read back, unlike Unity's.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { }
    }
}
