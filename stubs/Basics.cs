// Stands in for Unity's Debug, Time, Input, Application, Screen, Camera, SystemInfo, Resources,
// JsonUtility, TextAsset, the yield instructions and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object gate = new();
        /// <summary>Stand-in only: every line logged, with its level.</summary>
        public static event Action<LogType, string> Logged;

        static void Write(LogType type, string message)
        {
            lock (gate)
            {
                Console.WriteLine($"[{type}] {message}");
                Logged?.Invoke(type, message);
            }
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString());
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString());
        public static void LogError(object message) => Write(LogType.Error, message?.ToString());
        public static void LogException(Exception exception) => LogException(exception, null);
        /// <summary>
        /// This stub logs only the exception's type name and message, plus those of one inner
        /// exception; Unity logs the exception with its stack trace.
        /// </summary>
        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, exception == null ? "null" : $"{exception.GetType().Name}: {exception.Message}"
                + (exception.InnerException != null ? $" ---> {exception.InnerException.GetType().Name}: {exception.InnerException.Message}" : ""));
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Only a subset of keys, numbered from zero in declaration order in this stub; Unity's KeyCode
    /// has many more members and other numeric values (Backspace is 8 there).
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>The state of the current frame, fed by the player or a test before Engine.Frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new();
        public static readonly bool[] MouseDown = new bool[3], MouseUp = new bool[3];
        public static readonly List<Touch> Touches = new();
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => MouseDown[button];
        public static bool GetMouseButtonUp(int button) => MouseUp[button];
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];

        internal static void EndFrame()
        {
            KeysDown.Clear(); Touches.Clear();
            Array.Clear(MouseDown); Array.Clear(MouseUp);
        }
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vn-game");
        public static bool isPlaying { get; internal set; }
        public static string version { get; set; } = "1.0.0";
        /// <summary>Set by the player; the folder exists whenever it is read.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set => dataPath = value;
        }
        /// <summary>
        /// Quit only sets Engine.QuitRequested here; Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// main creates a camera on first use and never gives null in this stub; Unity's
        /// Camera.main finds an enabled camera tagged MainCamera and gives null when there is none.
        /// </summary>
        static Camera main_;
        /// <summary>One camera that renders the whole screen, outside the scenes.</summary>
        public static Camera main => main_ ??= new Camera();
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorModel =>
            File.Exists("/proc/cpuinfo")
                ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"))?.Split(':', 2)[1].Trim() ?? RuntimeInformation.ProcessArchitecture.ToString()
                : RuntimeInformation.ProcessArchitecture.ToString();
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new();
        /// <summary>Stand-in only: the player registers what the Resources folders hold.</summary>
        public static void Register(string path, Object obj) => registry[path] = obj;
        public static T Load<T>(string path) where T : Object
        {
            if (!registry.TryGetValue(path, out var obj)) return null;
            if (obj is T t) return t;
            return obj is GameObject go ? go.GetComponent<T>() : null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields fills public fields and properties but not private
        /// [SerializeField] fields, which Unity's JsonUtility fills and whose properties it
        /// ignores.
        /// </summary>
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
