// Stand-in for Unity: scenes, Application, Debug, PlayerPrefs (saved to a file), Input and Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> registry = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene { buildIndex = -1 };
        static int pending = -1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Adds a scene to the build list (its build index is its place); the builder makes its objects.</summary>
        public static void Register(string name, Action builder)
        {
            int index = registry.FindIndex(p => p.Key == name);
            var entry = new KeyValuePair<string, Action>(name, builder);
            if (index >= 0) registry[index] = entry;
            else registry.Add(entry);
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= registry.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings.");
                return;
            }
            pending = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            int index = registry.FindIndex(p => string.Equals(p.Key, sceneName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = index;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation();
        }

        /// <summary>Loads the scene asked for during the frame: called by the frame loop at its end.</summary>
        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            Engine.ClearScene(false);
            active = new Scene { name = registry[index].Key, buildIndex = index };
            Engine.Build(registry[index].Value);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void ResetState()
        {
            active = new Scene { buildIndex = -1 };
            pending = -1;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always 1 in this stub, unlike Unity, where progress rises from 0 as the load goes on;
        /// the scene itself still loads only at the end of the frame.
        /// </summary>
        public float progress { get { return 1f; } }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always true here, unlike Unity, where it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>As Unity has it on a non-handheld (a desktop player): always ReachableViaLocalAreaNetwork.</summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>Where the game keeps its files: the GAME_DATA_PATH environment variable, or a folder of the user's.</summary>
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, whose path comes from the company and product names, this stub
                // reads an environment variable and creates the folder.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "animal-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only sets a flag, unlike Unity, which closes the player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        static void Write(string text, string stack, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stack, type);
        }

        /// <summary>
        /// Unlike Unity, the log event gets an empty stack trace for these calls.
        /// </summary>
        public static void Log(object message) { Write(message?.ToString() ?? "Null", "", LogType.Log); }
        /// <summary>
        /// The context object is dropped; Unity uses it to point at the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(message?.ToString() ?? "Null", "", LogType.Warning); }
        public static void LogError(object message) { Write(message?.ToString() ?? "Null", "", LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        /// <summary>Every key with its value, sorted (the start program's `prefs`).</summary>
        public static IEnumerable<KeyValuePair<string, string>> All()
        {
            return Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => new KeyValuePair<string, string>(p.Key, p.Value.ToString()));
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The input state: set by the start program's commands, read by the scripts.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static readonly List<Touch> touches = new List<Touch>();
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();

        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        internal static void EndFrame()
        {
            buttonsDown.Clear();
            buttonsUp.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless set, unlike Unity, where these are read-only and follow the
        /// window.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }
}
