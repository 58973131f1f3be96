// Stand-in for the Unity engine: cameras, canvases, renderers, meshes, materials, textures, sprites, cloth, lines, audio, the Animator and QualitySettings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// Worked out from the screen size and read-only, while Unity's Camera.aspect can be
        /// assigned.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        // The enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    var c = o as Camera;
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// The only mode, so every Canvas is in camera space; Unity also has ScreenSpaceOverlay, its
    /// default, and WorldSpace.
    /// </summary>
    public enum RenderMode { ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Material : Object
    {
        internal Renderer owner;   // the renderer this copy was made for by Renderer.material

        public Material() { }
        /// <summary>
        /// Copies only the name, where Unity's copy constructor also takes the shader and all
        /// properties.
        /// </summary>
        public Material(Material source) { name = source.name; }

        /// <summary>
        /// Assigned colours and floats are dropped, while Unity stores them on the material.
        /// </summary>
        public Color color { set { } }
        public void SetFloat(string name, float value) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool Resize(int width, int height) { this.width = width; this.height = height; return true; }

        // Reads the size from PNG or JPEG data; the pixels themselves are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                return Resize(BE(data, 16, 4), BE(data, 20, 4));
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return Resize(BE(data, i + 7, 2), BE(data, i + 5, 2));
                i += 2 + BE(data, i + 2, 2);
            }
            return false;
        }

        static int BE(byte[] d, int at, int n)
        {
            int v = 0;
            for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// Rect and pivot are ignored, unlike Unity's sprite, which keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        // The first read makes a copy of the shared material for this renderer, as Unity does.
        public Material material
        {
            get
            {
                if (sharedMaterial == null || sharedMaterial.owner != this)
                {
                    var m = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    m.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    m.owner = this;
                    sharedMaterial = m;
                }
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        protected virtual Mesh BoundsMesh { get { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }

        // World-space box around the mesh's local box, taken through the transform.
        public Bounds bounds
        {
            get
            {
                Mesh m = BoundsMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 lo = m.bounds.min, hi = m.bounds.max;
                Bounds b = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        protected override Mesh BoundsMesh => sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public bool useWorldSpace = true;
        public bool loop;
        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }
        public void SetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, m_Positions.Length);
            for (int i = 0; i < n; i++) m_Positions[i] = positions[i];
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, m_Positions.Length);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }
    }

    /// <summary>
    /// Has no members and simulates nothing, unlike Unity's Cloth.
    /// </summary>
    public class Cloth : Behaviour { }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    // Plays nothing.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public void Play() { }
        public void Stop() { }
    }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => name != null && this.name != null && (name == this.name || name == "Base Layer." + this.name);
        /// <summary>
        /// Gives name and time; Unity's struct gives its type name.
        /// </summary>
        public override string ToString() => name + " " + Fmt.F(normalizedTime, "F2");
    }

    // Clip data (length, end event) comes from the scene builder through AddState; transitions from
    // AddTransition. Time advances once per frame (Engine.Tick) while enabled, active and not in playback.
    public class Animator : Behaviour
    {
        class State { public float length = 1; public string endEvent; }

        public AnimatorUpdateMode updateMode;
        public float speed = 1;
        Dictionary<string, State> m_States = new Dictionary<string, State>();
        List<string[]> m_Transitions = new List<string[]>();
        string m_State;
        int m_Hash;
        float m_Time;          // normalized time
        bool m_EndSent;
        bool m_Playback;

        static readonly List<Animator> s_Live = new List<Animator>();
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        static Animator()
        {
            Engine.Tick += TickAll;
            Engine.OnReset += () => s_Live.Clear();
        }

        public Animator() { s_Live.Add(this); }

        public void AddState(string state, float length, string endEvent = null)
        {
            // A fresh dictionary, so a clone made by Instantiate keeps its own states.
            m_States = new Dictionary<string, State>(m_States) { [state] = new State { length = length > 0 ? length : 1, endEvent = endEvent } };
            StringToHash(state);
        }

        // When trigger is set while in fromState (null = any state), the animator moves to toState.
        public void AddTransition(string fromState, string trigger, string toState)
        {
            m_Transitions.Add(new[] { fromState, trigger, toState });
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int h = (int)~crc;
            lock (s_Names) s_Names[h] = name;
            return h;
        }

        static string Strip(string name) => name != null && name.StartsWith("Base Layer.") ? name.Substring(11) : name;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            stateName = Strip(stateName);
            Enter(stateName, StringToHash(stateName), normalizedTime);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            string name;
            lock (s_Names) s_Names.TryGetValue(stateNameHash, out name);
            Enter(Strip(name), stateNameHash, normalizedTime);
        }

        // Negative infinity keeps a state that is already playing, otherwise starts it at 0.
        void Enter(string name, int hash, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_State == name && m_Hash == hash) return;
                normalizedTime = 0;
            }
            m_State = name;
            m_Hash = hash;
            m_Time = normalizedTime;
            m_EndSent = false;
        }

        /// <summary>
        /// Acts at once and is not kept: the first matching transition jumps to its target without
        /// blending, else a state of that name plays; Unity sets a trigger parameter that stays
        /// until a transition uses it.
        /// </summary>
        public void SetTrigger(string name)
        {
            foreach (var t in m_Transitions)
                if (t[1] == name && (t[0] == null || t[0] == m_State))
                {
                    Play(t[2], 0, 0);
                    return;
                }
            if (m_States.ContainsKey(name)) Play(name, 0, 0);
        }

        /// <summary>
        /// Playback here only freezes normalized time; Unity's playback mode replays recorded
        /// frames.
        /// </summary>
        public void StartPlayback() { m_Playback = true; }
        public void StopPlayback() { m_Playback = false; }

        State Current => m_State != null && m_States.TryGetValue(m_State, out var s) ? s : null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = m_State,
            shortNameHash = m_State != null ? StringToHash(m_State) : m_Hash,
            normalizedTime = m_Time
        };

        static void TickAll()
        {
            foreach (var a in s_Live.ToArray())
            {
                if (a == null) { s_Live.Remove(a); continue; }
                a.Step();
            }
        }

        void Step()
        {
            if (m_State == null && m_Hash == 0) return;
            if (!enabled || !gameObject.activeInHierarchy) return;
            State s = Current;
            if (!m_Playback)
            {
                // With a time scale of 0 this uses Time.deltaTime, where Unity's unscaled mode
                // uses real frame time.
                float dt = updateMode == AnimatorUpdateMode.UnscaledTime && Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : Time.deltaTime;
                m_Time += dt * speed / (s?.length ?? 1);
            }
            // Sent once per entry into a state, when time first reaches 1; Unity fires events
            // placed on the clip, at their times and on each loop.
            if (!m_EndSent && m_Time >= 1 && s != null)
            {
                m_EndSent = true;
                if (!string.IsNullOrEmpty(s.endEvent)) gameObject.SendMessage(s.endEvent);
            }
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 3;
        /// <summary>
        /// A fixed list and a starting level of 3, where Unity takes both from the project's
        /// quality settings.
        /// </summary>
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}
