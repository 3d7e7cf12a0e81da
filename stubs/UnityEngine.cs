// Stand-in for the Unity engine's runtime (UnityEngine: Time, Debug, PlayerPrefs, Application, Resources, Screen,
// Input, SceneManagement). Unity is not here: EngineHost is the part a host (player/, tests/) drives, one frame a call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<Object> pendingDestroy = new HashSet<Object>();
        internal static bool building;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int pendingScene = -1;
        internal static int activeScene = -1;
        static float fixedTimeLeft;

        public static bool quitRequested;
        public static readonly List<string> log = new List<string>();
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static Action<string> output = Console.WriteLine;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        public static IReadOnlyList<GameObject> Objects => objects;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : null;

        // Forgets every object, scene and the clock: a fresh engine, as at a new start.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) go.destroyed = true;
            objects.Clear();
            pendingDestroy.Clear();
            scenes.Clear();
            log.Clear();
            exceptions.Clear();
            pendingScene = activeScene = -1;
            quitRequested = false;
            fixedTimeLeft = 0;
            Time.Reset();
            Input.keysUp.Clear();
            Physics2D.Reset();
            Renderer.visible.Clear();
        }

        public static void LoadFirstScene()
        {
            pendingScene = 0;
            LoadPendingScene();
        }

        // One frame of dt seconds: fixed steps with physics, Start/Update, coroutines, LateUpdate, visibility,
        // end-of-frame coroutines, destroys, then a scene load asked for during the frame.
        public static void Frame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            fixedTimeLeft += scaled;
            // Unity caps the fixed steps of one frame with Time.maximumDeltaTime, but here a large
            // dt runs every fixed step it covers. A dt of 1 with fixedDeltaTime 0.02 gives about
            // 50 FixedUpdate calls and physics steps in one Frame.
            while (fixedTimeLeft >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTimeLeft -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                CallStarts();
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;
            CallStarts();
            Broadcast("Update");
            RunCoroutines(false, scaled);
            Broadcast("LateUpdate");
            Renderer.UpdateVisibility();
            RunCoroutines(true, scaled);
            DestroyPending();
            Input.keysUp.Clear();
            if (pendingScene >= 0) LoadPendingScene();
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());

        static void CallStarts()
        {
            foreach (MonoBehaviour b in Live())
                if (b.enabledValue && b.awakeCalled && !b.startCalled && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.startCalled = true;
                    b.SendMessageToThis("Start");
                }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.enabledValue && b.startCalled && !b.destroyed && b.gameObject.activeInHierarchy) b.SendMessageToThis(message);
        }

        static void RunCoroutines(bool endOfFrame, float dt)
        {
            foreach (MonoBehaviour b in Live())
                foreach (Coroutine co in b.coroutines.ToArray())
                {
                    if (co.done || co.atEndOfFrame != endOfFrame) continue;
                    if (co.waitLeft > 0)
                    {
                        co.waitLeft -= dt;
                        if (co.waitLeft > 1e-6f) continue;
                    }
                    co.Step();
                }
        }

        static void DestroyPending()
        {
            foreach (Object o in pendingDestroy.ToArray())
            {
                if (o is GameObject go) DestroyObject(go);
                else if (o is Component c && !c.destroyed)
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            pendingDestroy.Clear();
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (GameObject g in go.SelfAndDescendants().ToArray())
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                    c.destroyed = true;
                }
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.parentValue?.children.Remove(go.transform);
        }

        static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad && !go.isPrefab) DestroyObject(go);
            foreach (GameObject go in objects.Where(g => g.isPrefab).ToArray()) DestroyObject(go);
            activeScene = index;
            Debug.Log("[scene] " + scenes[index].name);
            int first = objects.Count;
            building = true;
            try
            {
                scenes[index].build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToArray())
                if (go.transform.parent == null && !go.destroyed) go.WakeIfActive();
        }

        // A prefab: an object kept out of the scene; Instantiate makes scene objects of it.
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants()) g.isPrefab = true;
            return go;
        }

        public static bool IsPrefab(GameObject go) => go.transform.root.gameObject.isPrefab;

        public static void SendMouseDown(GameObject go) => go.SendMessage("OnMouseDown");

        public static void SendApplicationFocus(bool focus)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy) go.SendMessage("OnApplicationFocus", focus);
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            messages[(type, name)] = m;
            return m;
        }
    }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, unscaledTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            timeScale = 1f;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString());
        public static void LogError(object message) => Write("[error] " + message);

        public static void LogException(Exception exception)
        {
            EngineHost.exceptions.Add(exception);
            Write("[exception] " + exception.GetType().Name + ": " + exception.Message + " "
                + exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        static void Write(string line)
        {
            EngineHost.log.Add(line);
            EngineHost.output(line);
        }
    }

    // Saved in a file under Application.persistentDataPath, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length < 3) continue;
                        string text = Uri.UnescapeDataString(p[2]);
                        values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                            : p[1] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
                    }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t"
                + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public enum SystemLanguage
    {
        Chinese, English, German, Spanish, French, Italian, Portuguese, Russian, Japanese, Korean,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values that code may assign. In Unity, productName and version are
        /// read-only and come from the player settings.
        /// </summary>
        public static string productName = "Zombie Car Game";
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

        // PERSISTENT_DATA_PATH points the saves elsewhere; else a folder in the user's home.
        public static string persistentDataPath => Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".zombie-car-game");

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only these ten languages are told apart here, and every other culture gives
                // Unknown, where Unity reports many more languages. Here "zh" never gives
                // ChineseSimplified or ChineseTraditional.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void Quit()
        {
            // This only sets quitRequested and logs, and the host decides what to do with the
            // flag. Unity's Quit ends the player.
            EngineHost.quitRequested = true;
            Debug.Log("Application.Quit");
        }

        /// <summary>
        /// This only logs the URL, where Unity hands it to the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // This reads from a Resources folder beside the running program, and a file with any
            // extension comes back as a TextAsset holding its text. Unity returns the asset type
            // the file was imported as, such as a texture.
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed numbers that code may assign. Unity's Screen.width and Screen.height are
        /// read-only and give the current window or display size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum KeyCode { None, Escape, Space, Return }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        // The host releases a key; GetKeyUp answers true during the next frame.
        public static void ReleaseKey(KeyCode key) => keysUp.Add(key);
    }

    // Not Android: the Java bridge is not there, so construction throws, as off a device.
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new PlatformNotSupportedException("AndroidJavaObject needs Android");
        }
        public T Call<T>(string method, params object[] args) => default;
        public T CallStatic<T>(string method, params object[] args) => default;
        public T GetStatic<T>(string field) => default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public class AsyncOperation { }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(EngineHost.SceneIndex(sceneName));

        public static void LoadScene(int sceneBuildIndex)
        {
            if (EngineHost.SceneName(sceneBuildIndex) == null)
            {
                Debug.LogError("Scene " + sceneBuildIndex + " couldn't be loaded: it is not in the build settings");
                return;
            }
            EngineHost.pendingScene = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // The load happens at the end of the current Frame, as with LoadScene, and the
            // AsyncOperation returned has no members. Unity's reports progress and isDone.
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        public static Scene GetActiveScene() =>
            new Scene { buildIndex = EngineHost.activeScene, name = EngineHost.SceneName(EngineHost.activeScene) };
    }
}
