/*
 * Unity engine stand-in: the runtime services. Time follows the frames the host runs; Debug writes
 * to the console and to Application.logMessageReceived; Application finds its data folder (the
 * Assets folder holding Resources and StreamingAssets) wherever the program is started from;
 * PlayerPrefs lives in a file under persistentDataPath; Input holds what the host sets for one
 * frame; Screen is 1080x1920 unless SetResolution changes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Grows only by the step passed to Advance, like the other clocks here, so it follows the
        /// host's frames; in Unity it reads the real clock and keeps running between frames.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        /// <summary>
        /// The context object is ignored in this stub; in Unity it links the message to that object
        /// in the Editor console.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            lock (_lock)
            {
                if (Player.EchoLogs) Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            Application.OnLog(text, message is Exception e ? e.StackTrace ?? "" : "", type);
        }
    }

    public static class Application
    {
        private static string _dataPath;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void OnLog(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);

        /// <summary>The Assets folder, found upward from the program's folder or the working folder.</summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath != null) return _dataPath;
                foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), SourceFolder() })
                {
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        var assets = Path.Combine(dir.FullName, "Assets");
                        if (Directory.Exists(Path.Combine(assets, "Resources")))
                            return _dataPath = assets.Replace('\\', '/');
                    }
                }
                throw new DirectoryNotFoundException("No Assets/Resources folder above " + AppContext.BaseDirectory);
            }
        }

        /// <summary>This file's folder at build time, so a build put outside the project still finds it.</summary>
        private static string SourceFolder([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file) ?? "";

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>UNITY_PERSISTENT_DATA_PATH points it elsewhere, so that runs and tests keep separate saves.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "DefaultCompany", "Game");
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine runs it; Unity reports the platform
        /// the game is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed to a local network connection here; Unity reports the device's current connection,
        /// which can be NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Player.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var bytes = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(bytes).ToLowerInvariant();
            }
        }

        public static string deviceModel => "PC (" + Environment.MachineName + ")";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        }

        private static Store _store;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                if (_store != null) return _store;
                var path = FilePath;
                _store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                return _store;
            }
        }

        internal static void Reload() => _store = null;

        /// <summary>
        /// Every setter, DeleteKey and DeleteAll write the whole store to the file at once here;
        /// Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Remove(key); Data.Strings[key] = value; Save(); }
        public static void SetInt(string key, int value) { Remove(key); Data.Ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.Floats[key] = value; Save(); }
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.Strings.ContainsKey(key) || Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { _store = new Store(); Save(); }

        public static void Save()
        {
            lock (typeof(PlayerPrefs)) File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        private static void Remove(string key)
        {
            Data.Strings.Remove(key);
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The mouse, touch and key state that the host sets for one frame.</summary>
    public static class Input
    {
        internal static Vector3 MousePosition;
        internal static readonly bool[] Held = new bool[3], Up = new bool[3];
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 mousePosition => MousePosition;
        public static bool GetMouseButton(int button) => Held[button];
        public static bool GetMouseButtonUp(int button) => Up[button];
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static int touchCount => Touches.Count;
        public static Touch GetTouch(int index) => Touches[index];

        internal static void EndFrame()
        {
            Array.Clear(Up, 0, 3);
            KeysDown.Clear();
            Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly object EndOfFrame = new object();
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool Done;
        internal object Wait;
        internal float ResumeAt;
        internal int YieldFrame;
    }

    /// <summary>Done when its work is; a coroutine that yields it resumes on a later frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool Done;
        public virtual bool isDone => Done;
        /// <summary>
        /// Only ever 0 or 1 in this stub; Unity reports intermediate progress while the operation
        /// runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
    }

    public static class GUILayout
    {
        /// <summary>
        /// Shows nothing in this stub; Unity draws the label in its immediate-mode GUI.
        /// </summary>
        public static void Label(string text) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Draws nothing in this stub; Unity draws the box outline in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
