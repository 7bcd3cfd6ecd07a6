// Stand-in for Unity's runtime services: Time, coroutines, Debug, Application, PlayerPrefs, Resources, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime services on the host machine. Time moves only when Engine steps a
    /// frame, and coroutine waits are checked against those frame counts and clocks. PlayerPrefs
    /// lives in a JSON file under Engine.DataPath, and Resources reads files under
    /// Engine.ResourcesRoot.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Always equals time here, while Unity's fixedTime moves in fixed-timestep increments.
        /// </summary>
        public static float fixedTime => time;
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        protected void SetDone() => isDone = true;
        internal static AsyncOperation Done() => new AsyncOperation { isDone = true };
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, done;
        private object _waitOn;
        private int _frame;
        private float _until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            _waitOn = instruction;
            _frame = Time.frameCount + (instruction is WaitForEndOfFrame ? 0 : 1);
            _until = instruction is WaitForSeconds w ? Time.time + w.seconds
                : instruction is WaitForSecondsRealtime r ? Time.unscaledTime + r.seconds : 0;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (endOfFrame != _waitOn is WaitForEndOfFrame || Time.frameCount < _frame) return false;
            switch (_waitOn)
            {
                case WaitForSeconds _:
                case WaitForSecondsRealtime _:
                    return (_waitOn is WaitForSecondsRealtime ? Time.unscaledTime : Time.time) >= _until - 1e-4f;
                case Coroutine c:
                    return c.done || c.stopped;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }
    }

    public static class Debug
    {
        public static bool Quiet;
        public static readonly List<string> Lines = new List<string>();

        private static void Write(string line)
        {
            Lines.Add(line);
            if (Lines.Count > 1000) Lines.RemoveAt(0);
            if (!Quiet) Console.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString());
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) => Write("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Application
    {
        public static readonly List<string> OpenedURLs = new List<string>();
        public static string persistentDataPath => Engine.DataPath;
        /// <summary>
        /// A fixed value, where Unity returns the project's version setting.
        /// </summary>
        public static string version => "1.0";
        public static void OpenURL(string url) => OpenedURLs.Add(url);
    }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();

        /// <summary>Kept in the data folder, so one data folder is one device.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Engine.DataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file);
            }
        }
    }

    public sealed class QualitySettings : Object
    {
        public static int Level;
        /// <summary>
        /// Only records the index; applyExpensiveChanges is ignored and no setting changes.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => Level = index;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values != null && _loadedFrom == Engine.DataPath) return _values;
                _loadedFrom = Engine.DataPath;
                var file = FilePath;
                _values = file != null && File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                    : new Dictionary<string, JsonElement>();
                return _values;
            }
        }

        private static string FilePath => Engine.DataPath == null ? null : Path.Combine(Engine.DataPath, "PlayerPrefs.json");
        private static void Set(string key, object value) => Values[key] = JsonSerializer.SerializeToElement(value);

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            if (FilePath != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Looks in registered assets first, then loads only .txt files as TextAsset and .png files
        /// as Texture2D, where Unity loads every asset type under Resources.
        /// </summary>
        public static Object Load(string path)
        {
            if (Engine.assets.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(Engine.ResourcesRoot, path.Replace('/', Path.DirectorySeparatorChar));
            return File.Exists(file + ".txt") ? new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) }
                : File.Exists(file + ".png") ? LoadTexture(file + ".png") : null;
        }

        private static Texture2D LoadTexture(string file)
        {
            var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
            texture.LoadImage(File.ReadAllBytes(file));
            return texture;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object[] LoadAll(string path)
        {
            var found = Engine.assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => a.Value).ToList();
            var dir = Path.Combine(Engine.ResourcesRoot, path);
            if (Directory.Exists(dir))
                found.AddRange(Directory.GetFiles(dir).Select(f => Load(path + "/" + Path.GetFileNameWithoutExtension(f))).Where(o => o != null));
            return found.ToArray();
        }

        /// <summary>
        /// Does nothing here, where Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>As in Unity, the scene changes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
