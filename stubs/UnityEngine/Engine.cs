// Stand-in for the Unity player itself, as the host program (example/) drives it: Engine registers the
// scene builders, loads the first scene, runs frames at a fixed step and presses keys. Time, Application,
// Debug, PlayerPrefs, Input, Screen, QualitySettings and Cursor are UnityEngine's static classes, answering
// from this player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's handle on the player: what Unity's editor and build settings do.</summary>
    public static partial class Engine
    {
        public const float FrameTime = 1f / 30f;

        /// <summary>Registers a scene by name: the builder creates its objects when the scene loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Runtime.s_builders[name] = build;
        }

        /// <summary>Builds a prefab: an object outside every scene, which only Instantiate copies.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build = null) => Runtime.BuildPrefab(name, build);

        /// <summary>Loads the first scene, as the player does at its start.</summary>
        public static void LoadFirstScene(string name)
        {
            Runtime.LoadSceneNow(name, LoadSceneMode.Single);
        }

        public static void Step() => Runtime.Step();

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !Runtime.QuitRequested; i++)
            {
                Runtime.Step();
            }
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.CeilToInt(seconds / FrameTime - 0.001f));

        /// <summary>Holds a key down for the given frames (from the next one on): it is down on the first, up after the last.</summary>
        public static void Press(KeyCode key, int frames = 1) => Input.Hold(key, frames);

        public static bool QuitRequested => Runtime.QuitRequested;

        public static Action<LogType, string> LogHandler { get; set; }

        /// <summary>The folder of persistentDataPath and PlayerPrefs: UNWILLING_DATA_PATH, else ./data.</summary>
        public static string DataPath
        {
            get { return Application.s_persistentDataPath; }
            set
            {
                Application.s_persistentDataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(Application.s_persistentDataPath);
                PlayerPrefs.Load();
            }
        }

        public static IEnumerable<Scene> LoadedScenes => Runtime.s_scenes.Where(s => s.isLoaded).Select(s => new Scene(s)).ToList();

        /// <summary>A fresh start of the player: every object and scene gone, clock at zero, prefs read again.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Time.Reset();
            Input.Reset();
            Random.Reset(0);
            Screen.Reset();
            DataPath = Application.s_persistentDataPath;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public class Debug
    {
        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (Engine.LogHandler != null)
            {
                Engine.LogHandler(type, text);
                return;
            }
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.WriteLine("Error: " + text);
                    break;
            }
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);

        // Debug drawing belongs to the editor's scene view, which there is none of here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public class Time
    {
        private static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Math.Max(0f, value); }
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * s_timeScale;
            time += deltaTime;
            Input.BeginFrame();
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            frameCount = 0;
        }
    }

    public class Application
    {
        internal static string s_persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("UNWILLING_DATA_PATH") ?? "data");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
        }

        /// <summary>The game's data folder (src/Data) as the build copies it beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Data");

        public static string version { get; set; } = "1.0";

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit() => Runtime.Quit();
    }

    /// <summary>Kept in PlayerPrefs.json in the data folder, written at every change.</summary>
    public class PlayerPrefs
    {
        private static Dictionary<string, object> s_values = new Dictionary<string, object>();

        private static string FilePath => Path.Combine(Application.s_persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_values = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                Dictionary<string, object> read = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                foreach (KeyValuePair<string, object> pair in read ?? new Dictionary<string, object>())
                {
                    s_values[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (float)d : pair.Value;
                }
            }
        }

        static PlayerPrefs()
        {
            Load();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.s_persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_values, Formatting.Indented));
        }

        private static void Set(string key, object value)
        {
            s_values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    /// <summary>The keyboard, pressed by the host: a key is down on its first frame held, up on the frame after.</summary>
    public class Input
    {
        private static readonly Dictionary<KeyCode, int> s_heldUntil = new Dictionary<KeyCode, int>();
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();

        internal static void Hold(KeyCode key, int frames)
        {
            int until = Time.frameCount + Math.Max(1, frames);
            s_heldUntil[key] = s_heldUntil.TryGetValue(key, out int held) ? Math.Max(held, until) : until;
        }

        internal static void BeginFrame()
        {
            s_down.Clear();
            s_up.Clear();
            foreach (KeyValuePair<KeyCode, int> pair in s_heldUntil.ToList())
            {
                bool held = Time.frameCount <= pair.Value;
                bool was = s_held.Contains(pair.Key);
                if (held && !was)
                {
                    s_down.Add(pair.Key);
                    s_held.Add(pair.Key);
                }
                else if (!held && was)
                {
                    s_up.Add(pair.Key);
                    s_held.Remove(pair.Key);
                    s_heldUntil.Remove(pair.Key);
                }
            }
        }

        internal static void Reset()
        {
            s_heldUntil.Clear();
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool anyKeyDown => s_down.Count > 0;

        /// <summary>"Horizontal" and "Vertical" from the arrow keys; there are no joystick axes here.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default:
                    return 0f;
            }
        }

        /// <summary>The joysticks plugged in (the Rewired stand-in plugs one in for the host).</summary>
        internal static string[] s_joystickNames = new string[0];

        public static string[] GetJoystickNames() => (string[])s_joystickNames.Clone();
    }

    public class Screen
    {
        private static Resolution s_current;

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            s_current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
            fullScreen = true;
        }

        public static int width => s_current.width;
        public static int height => s_current.height;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => s_current;

        /// <summary>The modes of the display that this player pretends to have.</summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 30 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_current = new Resolution { width = width, height = height, refreshRate = 60 };
            fullScreen = fullscreen;
        }
    }

    public sealed class QualitySettings : Object
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal object m_routine;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
