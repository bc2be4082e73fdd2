// Stand-in for Unity's Time, Application, Debug, Input, PlayerPrefs, JsonUtility and script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Time, platform and input values are set by the host. Here unscaledTime equals time because
    /// timeScale is not modelled, unlike Unity, where they differ once time is scaled.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return time; } }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

    public static class Application
    {
        public static bool isEditor { get; internal set; }
        /// <summary>
        /// The platform is always a Linux editor or player, and version is a fixed "1.0", unlike
        /// Unity, which reports the real platform and the project's version.
        /// </summary>
        public static RuntimePlatform platform { get { return isEditor ? RuntimePlatform.LinuxEditor : RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static string dataPath { get; internal set; }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get; internal set; }
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) { return false; }
        public static void Quit() { UnityHost.QuitRequested = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get; internal set; }
        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here, so logs carry no object link as they do in Unity.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        static void Write(LogType type, object message)
        {
            var text = type == LogType.Log ? "" + message : type + ": " + message;
            Console.WriteLine(text);
            UnityHost.Logged(type, text);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        internal static void Forget() { values = null; }
        public static int GetInt(string key, int defaultValue = 0) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        /// <summary>
        /// Every SetInt writes the JSON file right away, unlike Unity, which keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))).Cast<MemberInfo>().ToList();
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly(), ObjectCreationHandling = ObjectCreationHandling.Replace };
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
