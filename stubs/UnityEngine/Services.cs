// Stand-in for Unity's engine services (Unity is not on this machine): simulated Time, seedable Random, PlayerPrefs in
// a text file, Screen, Input fed by the host, Application/SystemInfo of a phone player, Debug, and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static double _time, _unscaledTime, _fixedTime, _fixedAccum;
        static float _unscaledDelta;
        internal static bool _inFixed;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        public static float unscaledDeltaTime => _unscaledDelta;
        public static float deltaTime => _inFixed ? fixedDeltaTime : _unscaledDelta * timeScale;
        public static float time => (float)(_inFixed ? _fixedTime : _time);
        public static float fixedTime => (float)_fixedTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static float realtimeSinceStartup => (float)_unscaledTime;

        /// <summary>
        /// dt is used as given. Unity caps each frame's deltaTime at Time.maximumDeltaTime, and
        /// this stub has no such cap, so a 2 s host step yields 100 FixedUpdate steps at the
        /// default 0.02.
        /// </summary>
        internal static void BeginFrame(float dt)
        {
            frameCount++;
            _unscaledDelta = dt;
            _unscaledTime += dt;
            _time += dt * timeScale;
            _fixedAccum += dt * timeScale;
        }

        // One FixedUpdate step per fixedDeltaTime of scaled time.
        internal static bool TakeFixedStep()
        {
            _inFixed = false;
            if (_fixedAccum < fixedDeltaTime - 1e-6) return false;
            _fixedAccum -= fixedDeltaTime;
            _fixedTime += fixedDeltaTime;
            _inFixed = true;
            return true;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = _fixedTime = _fixedAccum = 0;
            _unscaledDelta = 0;
            _inFixed = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Random
    {
        static System.Random _Rng = new System.Random();

        public static void InitState(int seed) => _Rng = new System.Random(seed);
        public static float value => _Rng.Next(0, 0x1000001) / (float)0x1000000;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max > min ? min + _Rng.Next(max - min) : min;
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }

    public static class PlayerPrefs
    {
        static string _FilePath;
        static SortedDictionary<string, (char type, string value)> _Data;

        // The host names the file; without one the values live in memory only.
        public static string FilePath { get => _FilePath; set { _FilePath = value; _Data = null; } }

        static SortedDictionary<string, (char, string)> Data
        {
            get
            {
                if (_Data != null) return _Data;
                _Data = new SortedDictionary<string, (char, string)>(StringComparer.Ordinal);
                if (_FilePath != null && File.Exists(_FilePath))
                    foreach (var line in File.ReadAllLines(_FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[1].Length == 1) _Data[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
                    }
                return _Data;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static string F(float f) => f.ToString("R", CultureInfo.InvariantCulture);
        /// <summary>
        /// Each Set rewrites the whole file at once. Unity keeps changes in memory and writes them
        /// on Save or when the application quits.
        /// </summary>
        static void Set(string key, char type, string value) { Data[key] = (type, value); Save(); }
        static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.Item1 == type ? v.Item2 : null;

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', F(value));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key, float defaultValue = 0f) { var v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            if (_FilePath == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(_FilePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(_FilePath, Data.Select(p => Escape(p.Key) + "\t" + p.Value.Item1 + "\t" + Escape(p.Value.Item2)));
        }

        // All pairs sorted by key, one "key = value" a line (the host's `prefs`).
        public static string Dump() => string.Join("\n", Data.Select(p => Escape(p.Key) + " = " + Escape(p.Value.Item2)));
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 0;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public class Gyroscope
    {
        public bool enabled;
        public float updateInterval = 0.0167f;
        public Quaternion attitude => Input.SimAttitude;
    }

    public static class Input
    {
        // Fed by the host each frame.
        public static readonly List<Touch> SimTouches = new List<Touch>();
        public static readonly HashSet<KeyCode> SimKeysDown = new HashSet<KeyCode>();
        public static Quaternion SimAttitude = Quaternion.identity;
        public static Vector3 SimAcceleration = Vector3.zero;
        public static readonly Dictionary<string, float> SimAxes = new Dictionary<string, float>();

        public static readonly Gyroscope gyro = new Gyroscope();
        public static Vector3 acceleration => SimAcceleration;
        public static int touchCount => SimTouches.Count;
        public static Touch[] touches => SimTouches.ToArray();
        public static Touch GetTouch(int index) => SimTouches[index];
        public static float GetAxis(string axisName) => SimAxes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => SimKeysDown.Contains(key);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed answers of an Android phone player, whatever machine runs the stub.
        /// Unity reports the real platform.
        /// </summary>
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate = -1;
        public static string version = "1.1.0";
        public static string persistentDataPath => Engine.DataFolder;

        /// <summary>
        /// Unity's Quit ends the player. Here it only prints and raises Engine.QuitRequested, and
        /// code after the call still runs.
        /// </summary>
        public static void Quit()
        {
            Engine.Print("quit", "");
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// Prints the address instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("url", url);
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Stand-in Phone";
        public static int graphicsShaderLevel = 50;
        public static bool supportsGyroscope = true;
        public static string deviceUniqueIdentifier = "stand-in-device-0001";
    }

    public static class Debug
    {
        static string Text(object message) => message?.ToString() ?? "Null";
        public static void Log(object message) => Engine.Print("log", Text(message));
        public static void Log(object message, Object context) => Log(message);
        /// <summary>
        /// Warnings and errors print as plain log lines under the same tag, and every context
        /// argument is ignored. Unity keeps the three severities apart and uses the context to
        /// select the object.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogWarning(object message, Object context) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogError(object message, Object context) => Log(message);
        public static void LogException(Exception exception)
        {
            var frame = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Log(exception.GetType().Name + ": " + exception.Message + (frame == null ? "" : " (" + frame + ")"));
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle { }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range drop their arguments. Unity's versions keep them in fields
    /// (header, tooltip, min and max) for the Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}
