// Stand-in for the Unity engine: the player loop (Engine host hooks), Time, lifecycle messages found
// by reflection, coroutines and yield instructions, deferred Destroy.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();     // creation order
        static readonly List<Component> s_components = new List<Component>();    // creation order (Start order)
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(System.Type, string, int), MethodInfo> s_methods = new Dictionary<(System.Type, string, int), MethodInfo>();
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static readonly object s_printLock = new object();
        static double s_lastFrame = -1;
        internal static int s_frame;
        static bool s_inFrame;

        /// <summary>Run once a frame before coroutines (DOTween stand-in hooks here).</summary>
        public static event System.Action Tick;
        /// <summary>Raised by Reset after every object is gone.</summary>
        public static event System.Action OnReset;
        /// <summary>Host name -> base URL; WWW rewrites scheme+authority of URLs whose host is here.</summary>
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>Where every print goes (Debug.Log, OpenURL, ...). Calls are serialised.</summary>
        public static System.Action<string> Output = System.Console.WriteLine;
        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested;

        /// <summary>Every live GameObject (active or not), in creation order.</summary>
        public static IEnumerable<GameObject> Objects => LiveObjects();

        internal static double RealTime => s_clock.Elapsed.TotalSeconds;

        internal static void Print(string s)
        {
            lock (s_printLock) Output?.Invoke(s);
        }
        internal static void LogException(System.Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var lines = new List<string> { e.GetType().Name + ": " + e.Message };
            foreach (var l in (e.StackTrace ?? "").Split('\n'))
                if (l.Trim().Length > 0 && !l.Contains(" System.Reflection.") && !l.Contains(" System.RuntimeMethodHandle.") && !l.Contains(" UnityEngine.Engine."))
                    lines.Add(l.TrimEnd('\r'));
            Print(string.Join("\n", lines));
        }

        // ---------------- the frame ----------------
        public static void Frame()
        {
            double now = RealTime;
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            // The gap between frames is capped at 0.1 real seconds before timeScale scales it,
            // whereas Unity's default cap (Time.maximumDeltaTime) is a third of a second.
            float real = s_lastFrame < 0 ? 1f / fps : (float)System.Math.Min(0.1, now - s_lastFrame);
            s_lastFrame = now;
            s_frame++;
            s_inFrame = true;
            Time.deltaTime = real * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            try { Tick?.Invoke(); } catch (System.Exception e) { LogException(e); }

            // Coroutines resume here, before Start and Update, whereas Unity resumes coroutines
            // waiting on yield null or WaitForSeconds after Update and before LateUpdate.
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_lastFrame == s_frame) continue;
                if (!OwnerAlive(co)) { co.m_done = true; continue; }
                if (Ready(co)) Step(co);
            }

            // FixedUpdate is never called in this stub, unlike Unity, which runs it on its fixed
            // time step before Update.
            foreach (var c in s_components.ToArray())
                if (!c.m_started && c.m_live && !c.m_destroyed && c.m_bornFrame < s_frame) { c.m_started = true; Call(c, "Start"); }
            foreach (var c in s_components.ToArray())
                if (c.m_started && c.m_live && !c.m_destroyed) Call(c, "Update");
            foreach (var c in s_components.ToArray())
                if (c.m_started && c.m_live && !c.m_destroyed) Call(c, "LateUpdate");

            foreach (var co in s_coroutines.ToArray())
                if (co.m_endOfFrame && !co.m_done)
                {
                    if (OwnerAlive(co)) Step(co); else co.m_done = true;
                }
            s_coroutines.RemoveAll(c => c.m_done);

            foreach (var d in s_destroyQueue.ToArray())
                if (d.Value <= Time.time) { s_destroyQueue.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
            s_inFrame = false;
        }

        /// <summary>Runs frames paced at Application.targetFrameRate (default 60) for realSeconds (at least one frame).</summary>
        public static void Run(float realSeconds)
        {
            var sw = Stopwatch.StartNew();
            double next = 0;
            do
            {
                Frame();
                if (QuitRequested) break;
                double period = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                next += period;
                double wait = next - sw.Elapsed.TotalSeconds;
                if (wait > 0) System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(System.Math.Max(0, System.Math.Min(wait, realSeconds - sw.Elapsed.TotalSeconds + 0.001))));
                else if (wait < -period) next = sw.Elapsed.TotalSeconds;
            } while (sw.Elapsed.TotalSeconds < realSeconds);
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy run), clears scenes, tweens, coroutines, Time and Input.</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            // Objects made meanwhile (a singleton fetched in an OnDisable) go too, their components with them.
            foreach (var go in s_objects) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear();
            s_components.Clear();
            foreach (var co in s_coroutines) co.m_done = true;
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            SceneManagement.SceneManager.ResetState();
            try { OnReset?.Invoke(); } catch (System.Exception e) { LogException(e); }
            Time.time = 0; Time.deltaTime = 0;
            s_lastFrame = -1;
            s_inFrame = false;
            Input.ResetState();
            QuitRequested = false;
        }

        // ---------------- registry ----------------
        internal static void Register(GameObject go) => s_objects.Add(go);
        // A component made during a frame starts (Start, then Update) from the next frame.
        internal static void RegisterComponent(Component c)
        {
            c.m_bornFrame = s_inFrame ? s_frame : -1;
            s_components.Add(c);
        }

        internal static List<GameObject> LiveObjects()
        {
            var l = new List<GameObject>(s_objects.Count);
            foreach (var go in s_objects) if (!go.m_destroyed && !go.m_asset) l.Add(go);
            return l;
        }

        internal static List<Object> FindAll(System.Type t)
        {
            var l = new List<Object>();
            foreach (var go in s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) l.Add(go);
                foreach (var c in go.m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) l.Add(c);
            }
            return l;
        }

        // Brings each component of the object (and its descendants) in line with its active state:
        // Awake once, OnEnable/OnDisable on change; coroutines stop when the object goes inactive.
        internal static void Refresh(GameObject root, bool recursive)
        {
            var objs = recursive ? root.Hierarchy(true) : new List<GameObject> { root };
            foreach (var go in objs)
                foreach (var c in go.m_components.ToArray())
                {
                    if (c.m_destroyed || c.m_gameObject != go) continue;
                    bool active = go.activeInHierarchy;
                    if (active && !c.m_awoken)
                    {
                        c.m_awoken = true;
                        Call(c, "Awake");
                        active = go.activeInHierarchy && !c.m_destroyed;
                    }
                    bool live = active && (!(c is Behaviour b) || b.m_enabled);
                    if (live && !c.m_live) { c.m_live = true; Call(c, "OnEnable"); }
                    else if (!live && c.m_live) { c.m_live = false; Call(c, "OnDisable"); }
                    if (!go.activeInHierarchy && c is MonoBehaviour mb) StopCoroutines(mb);
                }
        }

        // ---------------- destroy ----------------
        internal static void QueueDestroy(Object obj, float t)
        {
            foreach (var d in s_destroyQueue) if (ReferenceEquals(d.Key, obj)) return;
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var objs = go.Hierarchy(true);
                foreach (var g in objs)
                    foreach (var c in g.m_components.ToArray())
                        if (c.m_live && !c.m_destroyed) { c.m_live = false; Call(c, "OnDisable"); }
                foreach (var g in objs)
                    foreach (var c in g.m_components.ToArray())
                    {
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                        if (c.m_awoken && !c.m_destroyed) { c.m_awoken = false; Call(c, "OnDestroy"); }
                    }
                foreach (var g in objs)
                {
                    foreach (var c in g.m_components) { c.m_destroyed = true; s_components.Remove(c); }
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
                var t = go.transform;
                if (t.m_parent != null) { t.m_parent.m_children.Remove(t); t.m_parent = null; }
            }
            else if (obj is Transform)
            {
                Print("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c.m_live) { c.m_live = false; Call(c, "OnDisable"); }
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                if (c.m_awoken) Call(c, "OnDestroy");
                c.m_destroyed = true;
                c.m_gameObject?.m_components.Remove(c);
                s_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        // ---------------- messages ----------------
        static readonly object[] s_noArgs = new object[0];

        // Finds an instance method by name on the class or its bases (public or not, the most derived
        // first) taking 'args' arguments (extra parameters must be optional).
        static MethodInfo FindMethod(System.Type type, string name, int args)
        {
            var key = (type, name, args);
            if (s_methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length < args) continue;
                    bool ok = true;
                    for (int i = args; i < ps.Length; i++) if (!ps[i].IsOptional) ok = false;
                    if (ok) { found = m; break; }
                }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        static bool Invoke(Component c, MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            var a = args;
            if (ps.Length != args.Length || args.Length > 0)
            {
                a = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    if (i >= args.Length) { a[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null; continue; }
                    object v = args[i];
                    var pt = ps[i].ParameterType;
                    if (v != null && !pt.IsInstanceOfType(v))
                    {
                        try { v = System.Convert.ChangeType(v, pt, System.Globalization.CultureInfo.InvariantCulture); }
                        catch { Print("Failed to call function " + m.Name + " of class " + c.GetType().Name + ": wrong argument type"); return false; }
                    }
                    a[i] = v;
                }
            }
            try
            {
                var r = m.Invoke(c, a);
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (System.Exception e) { LogException(e); }
            return true;
        }

        // Lifecycle message (Awake, Start, Update, ...). Returns true if the component has it.
        internal static bool Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name, 0);
            if (m == null) return false;
            Invoke(c, m, s_noArgs);
            return true;
        }

        static bool SendTo(GameObject go, string name, object value, bool hasArg)
        {
            bool found = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                var m = hasArg ? FindMethod(c.GetType(), name, 1) ?? FindMethod(c.GetType(), name, 0) : FindMethod(c.GetType(), name, 0);
                if (m == null) continue;
                found = true;
                Invoke(c, m, hasArg && m.GetParameters().Length > 0 ? new[] { value } : s_noArgs);
            }
            return found;
        }

        internal static void Send(GameObject go, string name, object value, bool hasArg)
        {
            if (!SendTo(go, name, value, hasArg))
                Print("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(GameObject go, string name, object value, bool hasArg)
        {
            bool found = false;
            var objs = go.activeInHierarchy ? go.Hierarchy(false) : new List<GameObject> { go };
            foreach (var g in objs) found |= SendTo(g, name, value, hasArg);
            if (!found) Print("BroadcastMessage " + name + " has no receiver!");
        }

        /// <summary>Sends OnApplicationQuit to every live component (Application.Quit).</summary>
        internal static void SendQuit()
        {
            foreach (var c in s_components.ToArray()) if (!c.m_destroyed) Call(c, "OnApplicationQuit");
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Print("StartCoroutine: routine is null"); return null; }
            if (owner != null && (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy))
            {
                Print("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.m_owner == owner) co.m_done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines) if (ReferenceEquals(c.m_owner, owner)) c.m_done = true;
        }

        static bool OwnerAlive(Coroutine co)
        {
            var o = co.m_owner;
            if (o is null) return true;   // an engine job (scene loading)
            return !o.m_destroyed && o.m_gameObject != null && o.m_gameObject.activeInHierarchy;
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_endOfFrame) return false;
            if (co.m_timed) return Time.time >= co.m_resumeAt;
            switch (co.m_wait)
            {
                case Coroutine c: return c.m_done;
                case AsyncOperation a: return a.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
            }
            return true;
        }

        static void Step(Coroutine co)
        {
            co.m_lastFrame = s_frame;
            co.m_wait = null;
            co.m_timed = co.m_endOfFrame = false;
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { LogException(e); Finish(co); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator sub) { co.m_stack.Push(sub); continue; }
                if (y is WaitForSeconds w) { co.m_timed = true; co.m_resumeAt = Time.time + w.m_seconds; }
                else if (y is WaitForEndOfFrame) co.m_endOfFrame = true;
                else if (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction) co.m_wait = y;
                return;
            }
        }

        // A finished coroutine resumes, in the same frame, the coroutines that yielded it.
        static void Finish(Coroutine co)
        {
            co.m_done = true;
            foreach (var w in s_coroutines.ToArray())
                if (!w.m_done && ReferenceEquals(w.m_wait, co) && OwnerAlive(w)) Step(w);
        }

        internal static void StartJob(IEnumerator job) => StartCoroutine(null, job);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)Engine.RealTime;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_resumeAt;
        internal bool m_timed, m_endOfFrame, m_done;
        internal int m_lastFrame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
