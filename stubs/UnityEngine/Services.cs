// Stand-in for the Unity engine: static services (Application, Screen, Input, Debug, Resources,
// SceneManager), AsyncOperation, the Android bridge, enums and inspector attributes.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        static string s_dataPath;

        /// <summary>A setting (default ./userdata); the folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = s_dataPath ?? System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "userdata");
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
            set => s_dataPath = value == null ? null : System.IO.Path.GetFullPath(value);
        }
        public static bool isEditor { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = 60;

        public static void OpenURL(string url) => Engine.Print("OpenURL: " + url);
        public static void ExternalCall(string functionName, params object[] args) =>
            Engine.Print("ExternalCall: " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        public static void Quit()
        {
            Engine.Print("Application.Quit");
            Engine.SendQuit();
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, unlike Unity, which reports the current screen size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
        /// <summary>
        /// The value is dropped in this stub, unlike Unity, which applies it to the device.
        /// </summary>
        public static int sleepTimeout { set { } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        /// <summary>Host hook: GetKeyDown(k) is true during the next frame only.</summary>
        public static void PressKey(KeyCode k) { lock (s_pending) s_pending.Add(k); }
        /// <summary>Host hook: the value GetAxis(name) returns from now on.</summary>
        public static void SetAxis(string name, float value) { lock (s_axes) s_axes[name] = value; }

        public static bool GetKeyDown(KeyCode k) => s_down.Contains(k);
        public static float GetAxis(string name) { lock (s_axes) return s_axes.TryGetValue(name, out var v) ? v : 0f; }

        internal static void BeginFrame()
        {
            s_down.Clear();
            lock (s_pending) { s_down.UnionWith(s_pending); s_pending.Clear(); }
        }
        internal static void EndFrame() => s_down.Clear();
        internal static void ResetState()
        {
            lock (s_pending) s_pending.Clear();
            s_down.Clear();
            lock (s_axes) s_axes.Clear();
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Debug
    {
        static string Str(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => Engine.Print(Str(message));
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_assets = new Dictionary<string, GameObject>();

        /// <summary>The art is not here: every path gives a blank placeholder prefab (an asset, not in the scene).</summary>
        public static Object Load(string path)
        {
            // Unity gives null for a path with no asset; here every path yields a placeholder,
            // cached per path until destroyed.
            if (s_assets.TryGetValue(path, out var go) && go) return go;
            int slash = path.LastIndexOf('/');
            go = new GameObject(slash >= 0 ? path.Substring(slash + 1) : path, true);
            s_assets[path] = go;
            return go;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    // ---- Android bridge: the phone's native side is not here; calls are printed ----
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) => Engine.Print("AndroidJavaObject.Call: " + methodName);
        /// <summary>
        /// Unity reads the named Java static field. This stub returns a new bridge object only for
        /// AndroidJavaObject types, and default otherwise.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(fieldName);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public enum SystemLanguage { Chinese, English, ChineseSimplified, ChineseTraditional }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    // ---- inspector attributes (no effect here) ----
    public abstract class PropertyAttribute : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, System.Action> s_builders = new Dictionary<int, System.Action>();

        /// <summary>Host hook: the code that builds scene 'index' (creates its objects).</summary>
        public static void Register(int index, System.Action build) => s_builders[index] = build;

        /// <summary>Runs the registered builder over a few frames; the earlier scene's objects stay.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            // Unity by default unloads the current scene and gives null for an index not in the
            // build. Here, an unregistered index still yields an operation that completes after a
            // printed notice.
            var op = new AsyncOperation();
            Engine.StartJob(Load(sceneBuildIndex, op));
            return op;
        }

        static IEnumerator Load(int index, AsyncOperation op)
        {
            for (int i = 1; i <= 3; i++) { op.progress = 0.3f * i; yield return null; }
            Build(index);
            op.progress = 1f;
            op.isDone = true;
        }

        static void Build(int index)
        {
            if (!s_builders.TryGetValue(index, out var build)) { Engine.Print("Scene " + index + " is not registered"); return; }
            try { build(); } catch (System.Exception e) { Engine.LogException(e); }
        }

        internal static void ResetState() { }
    }
}
