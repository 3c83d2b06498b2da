// Stand-in for Unity's runtime services (UnityEngine): time, input, logging, the data folder,
// JSON, screen and quality settings and text assets. Time and input are driven by Host.
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float _step) {
            frameCount++;
            deltaTime = _step * timeScale;
            time += deltaTime;
            // Real time advances by the fixed step here, not by the wall clock as in Unity.
            realtimeSinceStartup += _step;
        }

        internal static void Reset() {
            time = deltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode {
        None,
        Return,
        Space,
        LeftArrow,
        RightArrow,
        Mouse0,
        Mouse1
    }

    /// <summary>
    /// A key the host pressed is down for one frame; inputString holds that frame's typed text.
    /// </summary>
    public static class Input {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        internal static string pendingString = "";
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static string inputString { get; private set; } = "";

        public static bool GetKeyDown(KeyCode _key) {
            return down.Contains(_key);
        }

        public static bool GetMouseButtonDown(int _button) {
            return down.Contains(KeyCode.Mouse0 + _button);
        }

        internal static void Begin() {
            down.UnionWith(pending);
            pending.Clear();
            inputString = pendingString;
            pendingString = "";
        }

        internal static void Clear() {
            down.Clear();
            inputString = "";
        }
    }

    public static class Debug {
        public static void Log(object _message) {
            Host.Print(_message?.ToString());
        }

        public static void LogWarning(object _message) {
            Host.Print("Warning: " + _message);
        }
    }

    public static class Application {
        public static string dataPath { get; internal set; } = ".";
    }

    /// <summary>Hands on to System.Text.Json with public fields, as Unity serializes them.</summary>
    public static class JsonUtility {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object _obj) {
            // System.Text.Json also writes public properties, unlike Unity's JsonUtility, which
            // serializes fields only.
            return JsonSerializer.Serialize(_obj, _obj.GetType(), options);
        }

        public static T FromJson<T>(string _json) {
            return JsonSerializer.Deserialize<T>(_json, options);
        }
    }

    /// <summary>The display is a device: the resolution is kept and logged.</summary>
    public static class Screen {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int _width, int _height, bool _fullscreen, int _refreshRate) {
            width = _width;
            height = _height;
            fullScreen = _fullscreen;
            Host.Print($"screen {_width}x{_height} fullscreen {_fullscreen} {_refreshRate}Hz");
        }
    }

    public static class QualitySettings {
        internal static int level;

        public static int GetQualityLevel() {
            return level;
        }

        public static void SetQualityLevel(int _level) {
            level = _level;
            Host.Print("quality " + _level);
        }
    }

    public class TextAsset : Object {
        public TextAsset(string _text) {
            text = _text;
        }

        public string text { get; }
    }
}
