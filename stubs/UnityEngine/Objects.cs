// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour
// (null semantics, Destroy, Instantiate, component lookup, SendMessage/BroadcastMessage).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && m_destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.m_destroyed;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

        public static Object FindObjectOfType(System.Type type)
        {
            foreach (var o in Engine.FindAll(type)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType(typeof(T)) as T;

        public static Object[] FindObjectsOfType(System.Type type)
        {
            var list = Engine.FindAll(type);
            var arr = (Object[])System.Array.CreateInstance(type, list.Count);
            for (int i = 0; i < arr.Length; i++) arr[i] = list[i];
            return arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_asset;              // a Resources placeholder: never in the scene
        readonly RectTransform m_transform;

        /// <summary>
        /// Any string is accepted in this stub, while Unity throws when the tag is not defined in
        /// its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            // Every object gets a RectTransform in this stub, whereas a GameObject created in
            // Unity gets a plain Transform.
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Engine.Register(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_asset || m_destroyed) return false;
                var p = m_transform.m_parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Engine.Refresh(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(System.Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            var c = (Component)System.Activator.CreateInstance(type, true);
            Attach(c);
            Engine.Refresh(this, false);
            return c;
        }
        // Adds a component without running any lifecycle (used by AddComponent and Instantiate).
        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            Cloner.ApplySerializedDefaults(c);
            m_components.Add(c);
            Engine.RegisterComponent(c);
        }

        public Component GetComponent(System.Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(System.Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_components) if (type.IsInstanceOfType(c) && !c.m_destroyed) l.Add(c);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = Collect<T>(includeInactive, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(includeInactive, false).ToArray();
        public T GetComponentInParent<T>()
        {
            // Walks every ancestor whatever its active state. Unity's GetComponentInParent skips
            // inactive GameObjects by default.
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        // This object and its descendants in hierarchy order (depth first); inactive ones only if asked.
        internal List<GameObject> Hierarchy(bool includeInactive)
        {
            var list = new List<GameObject>();
            void Walk(GameObject go)
            {
                if (!includeInactive && !go.activeInHierarchy) return;
                list.Add(go);
                foreach (var ch in go.m_transform.m_children.ToArray()) Walk(ch.gameObject);
            }
            Walk(this);
            return list;
        }
        List<T> Collect<T>(bool includeInactive, bool first)
        {
            var l = new List<T>();
            foreach (var go in Hierarchy(includeInactive))
                foreach (var c in go.m_components)
                    if (c is T t && !c.m_destroyed) { l.Add(t); if (first) return l; }
            return l;
        }

        public void SendMessage(string methodName) => Engine.Send(this, methodName, null, false);
        public void BroadcastMessage(string methodName) => Engine.Broadcast(this, methodName, null, false);
        public void BroadcastMessage(string methodName, object value) => Engine.Broadcast(this, methodName, value, true);

        public static GameObject Find(string name)
        {
            // Matches the whole name only. Unity also accepts a slash-separated path through the
            // hierarchy.
            foreach (var go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken, m_live, m_started;
        internal int m_bornFrame;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        public override string name
        {
            get => m_gameObject != null ? m_gameObject.name : base.name;
            set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; }
        }

        public Component GetComponent(System.Type type) => m_gameObject.GetComponent(type);
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();

        public void BroadcastMessage(string methodName) => m_gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => m_gameObject.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null) Engine.Refresh(m_gameObject, false);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }
}
