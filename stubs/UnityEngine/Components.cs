// Stand-in for the Unity engine: cameras, canvases, renderers, meshes, materials, textures, sprites, cloth, lines, audio, the Animator and QualitySettings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        float m_Aspect = -1;
        public float aspect
        {
            get => m_Aspect > 0 ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }
        public void ResetAspect() { m_Aspect = -1; }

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

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100;
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Shader shader;
        public Texture mainTexture;
        internal Renderer owner;   // the renderer this copy was made for by Renderer.material

        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0;
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var v) ? v : (name == "_Color" ? Color.white : Color.clear);
        public bool HasProperty(string name) => m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || name == "_Color";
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
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        // Setting the vertices recalculates the bounds, as in Unity.
        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }
        public int vertexCount => m_Vertices.Length;

        public void Clear()
        {
            m_Vertices = new Vector3[0]; triangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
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

        public bool isVisible => enabled && gameObject.activeInHierarchy;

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
        public Transform rootBone;
        protected override Mesh BoundsMesh => sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;
        public bool loop;
        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, Mathf.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];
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

    public class Cloth : Behaviour { }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    // Plays nothing: isPlaying stays true for the clip's length in game time (or while looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1;
        public float pitch = 1;
        float m_Start = -1;
        bool m_Playing;
        public bool isPlaying => m_Playing && (loop || (clip != null && time < clip.length));
        public float time => m_Playing ? Time.time - m_Start : 0;
        public void Play() { m_Playing = clip != null; m_Start = Time.time; }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash { get; internal set; }
        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => name != null && this.name != null && (name == this.name || name == "Base Layer." + this.name);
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
        [System.NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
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

        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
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

        public void SetTrigger(string name)
        {
            foreach (var t in m_Transitions)
                if (t[1] == name && (t[0] == null || t[0] == m_State))
                {
                    m_Triggers.Remove(name);
                    Play(t[2], 0, 0);
                    return;
                }
            if (m_States.ContainsKey(name)) { m_Triggers.Remove(name); Play(name, 0, 0); return; }
            m_Triggers.Add(name);
        }

        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public bool IsTriggerSet(string name) => m_Triggers.Contains(name);

        public void StartPlayback() { m_Playback = true; }
        public void StopPlayback() { m_Playback = false; }

        State Current => m_State != null && m_States.TryGetValue(m_State, out var s) ? s : null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = m_State,
            shortNameHash = m_State != null ? StringToHash(m_State) : m_Hash,
            normalizedTime = m_Time,
            length = Current?.length ?? 1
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
                float dt = updateMode == AnimatorUpdateMode.UnscaledTime && Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : Time.deltaTime;
                m_Time += dt * speed / (s?.length ?? 1);
            }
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
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}
