// Stand-in for the game engine's player loop (UnityEngine, UnityEngine.SceneManagement): the frame
// loop on a simulated clock, coroutines, scene loading, input, PlayerPrefs and the application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine { public MonoBehaviour owner; public IEnumerator body; public int frame; public double wakeAt; public bool endOfFrame; }
        class Repeating { public MonoBehaviour owner; public string method; public double next; public float rate; }

        internal static bool building;
        internal static double clock;
        internal static int frameCount;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static event Action<string> sceneLoaded;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static List<Routine> routines = new List<Routine>();
        static List<Repeating> repeating = new List<Repeating>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        internal static string activeScene;

        // a scene by name, in build order, with the code that builds it
        public static void AddScene(string name, Action build) { scenes.Add((name, build)); }

        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToList()) go.Kill();
            scenes.Clear();
            routines.Clear();
            repeating.Clear();
            keys.Clear();
            clock = 0;
            frameCount = 0;
            pendingScene = activeScene = null;
            sceneLoaded = null;
            PlayerPrefs.values = null;
            Networking.NetworkManager.singleton = null;
            Networking.NetworkServer.Reset();
            BrainCloudWrapper.client = null;
            SmartLocalization.LanguageManager.instance = null;
            Purchasing.UnityPurchasing.paysNext = false;
        }

        public static void PressKey(KeyCode key) { keys.Add(key); }

        internal static MethodInfo Method(Type t, string name, int argc)
        {
            if (methods.TryGetValue((t, name, argc), out MethodInfo found)) return found;
            for (Type b = t; b != null && found == null; b = b.BaseType)
                found = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length >= argc && m.GetParameters().Skip(argc).All(p => p.IsOptional));
            return methods[(t, name, argc)] = found;
        }

        internal static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.Log("Exception in " + b.GetType().Name + "." + m.Name + ": " + e.InnerException); return null; }
        }

        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = Method(b.GetType(), name, 0); args = new object[0]; }
            return m == null ? null : Invoke(b, m, args);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "OnEnable");
        }

        // Awake and OnEnable for every behaviour that is now active under root
        internal static void Awaken(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (MonoBehaviour b in root.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && root.activeInHierarchy) Wake(b);
            foreach (Transform t in root.transform.children.ToList()) Awaken(t.gameObject);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return GameObject.all.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Step(new Routine { owner = owner, body = body });
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            routines.Remove(r);
            if (!r.owner || !r.owner.gameObject.activeInHierarchy || !r.body.MoveNext()) return;
            r.frame = frameCount + 1;
            r.wakeAt = 0;
            // Any other yielded value, a Coroutine from StartCoroutine included, only waits one
            // frame here, while the engine waits for a yielded coroutine to finish.
            r.endOfFrame = r.body.Current is WaitForEndOfFrame;
            if (r.endOfFrame) r.frame = frameCount;
            if (r.body.Current is WaitForSeconds w) { r.wakeAt = clock + w.seconds - 1e-6; r.frame = frameCount; }
            routines.Add(r);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
                if (r.endOfFrame == endOfFrame && frameCount >= r.frame && clock >= r.wakeAt) Step(r);
        }

        internal static void Repeat(MonoBehaviour owner, string method, float time, float rate)
        {
            repeating.Add(new Repeating { owner = owner, method = method, next = clock + time - 1e-6, rate = rate });
        }

        // one frame: Start, Update, coroutines and repeated calls, then a scene load asked for
        public static void Frame()
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            RunRoutines(false);
            foreach (Repeating r in repeating.ToList())
            {
                if (!r.owner) { repeating.Remove(r); continue; }
                if (clock < r.next) continue;
                r.next += r.rate;
                if (r.owner.isActiveAndEnabled) Call(r.owner, r.method);
            }
            RunRoutines(true);
            keys.Clear();
            if (pendingScene != null) LoadNow();
            frameCount++;
            clock += Time.deltaTime;
        }

        internal static void LoadScene(string name)
        {
            // An unknown scene throws here; the engine logs an error and loads nothing instead.
            if (!scenes.Any(s => s.name == name)) throw new ArgumentException("Scene '" + name + "' is not in the build");
            pendingScene = name;
        }

        // objects not kept are destroyed, the new scene is built and woken; behaviours that
        // outlived the load get OnLevelWasLoaded
        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            bool first = activeScene == null;
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToList()) go.Kill();
            List<MonoBehaviour> survivors = Behaviours();
            int before = GameObject.all.Count;
            activeScene = name;
            building = true;
            scenes.First(s => s.name == name).build();
            building = false;
            foreach (GameObject go in GameObject.all.Skip(before).Where(g => g.transform.parent == null).ToList()) Awaken(go);
            sceneLoaded?.Invoke(name);
            if (first) return;
            int index = scenes.FindIndex(s => s.name == name);
            foreach (MonoBehaviour b in survivors)
                if (!b.destroyed && b.isActiveAndEnabled) Call(b, "OnLevelWasLoaded", index);
        }

        // the first scene, as the player starts it
        public static void Load(string name)
        {
            LoadScene(name);
            LoadNow();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step: every Frame adds 0.1 to the clock, whereas the engine's deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public const float deltaTime = 0.1f;
        public static float time { get { return (float)Engine.clock; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public enum KeyCode { None, Tab }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key) { return Values.TryGetValue(key, out string v) ? v : ""; }
        public static int GetInt(string key) { int.TryParse(GetString(key), out int v); return v; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Application
    {
        // GAME_DATA_PATH chooses the folder
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TanksGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // this machine has no browser: the address is printed
        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // takes effect at the end of the frame
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        // every live object of the type, inactive ones too, in the order they were made
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return GameObject.all.ToArray() as T[];
            return GameObject.all.SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }
}
