// Stand-in for the Unity engine: Object.Instantiate's deep copy and the serialized-field defaults
// that a component gets when it is added to a GameObject.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Engine_ = typeof(Object).Assembly;

        public static Object Clone(Object original)
        {
            if (original is null) throw new System.ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            if (original is Component c)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CloneTree(c.gameObject, map);
                return (Object)map[c];
            }
            // An asset (material, texture, mesh...): a field-by-field copy.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = Build(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, IsEngineType(p.Key.GetType()));
            root.name = src.name + "(Clone)";
            var st = src.transform;
            root.transform.m_localPosition = st.position;
            root.transform.m_localRotation = st.rotation;
            Engine.Refresh(root, true);
            return root;
        }

        // Creates the GameObject tree and empty components without running any lifecycle.
        static GameObject Build(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed) continue;
                Component n;
                if (c is Transform) n = go.transform;
                else { n = (Component)System.Activator.CreateInstance(c.GetType(), true); go.Attach(n); }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (var ch in src.transform.m_children)
            {
                var cg = Build(ch.gameObject, map, pairs);
                cg.transform.m_parent = go.transform;
                go.transform.m_children.Add(cg.transform);
            }
            return go;
        }

        static bool IsEngineType(System.Type t) => t.Assembly == Engine_;
        static bool IsBase(System.Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);

        // Is a field serialized by Unity? Public or [SerializeField], not [NonSerialized], of a serializable type.
        static bool IsSerializedField(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(System.NonSerializedAttribute))
            && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializableType(f.FieldType);

        static bool IsSerializableType(System.Type t)
        {
            // A list or array whose elements are themselves lists or arrays passes this test, as
            // int[][] or List<int[]> does, whereas Unity does not serialize such nested
            // collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(System.Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return IsEngineType(t) || (t.IsSerializable && !IsSystemType(t));
        }
        static bool IsSystemType(System.Type t) => t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System");

        // Copies the fields of the class hierarchy below Object/Component/Behaviour/MonoBehaviour.
        // Engine types copy every field; script types only their serialized fields, like Unity.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            if (src is Behaviour b) ((Behaviour)dst).m_enabled = b.m_enabled;
            for (var t = src.GetType(); t != null && !IsBase(t); t = t.BaseType)
            {
                bool allHere = all || IsEngineType(t);
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(System.NonSerializedAttribute))) continue;
                    if (!allHere && !IsSerializedField(f)) continue;
                    if (f.IsLiteral) continue;
                    f.SetValue(dst, Map(f.GetValue(src), map));
                }
            }
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a serialized
            // string field "", a serialized array or list an empty one, and a serialized
            // custom-class field a new instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
            var t = v.GetType();
            if (v is string || t.IsValueType) return v;
            if (v is System.Delegate d) return MapDelegate(d, map);
            if (map.TryGetValue(v, out var done)) return done;
            if (v is System.Array a)
            {
                var na = System.Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)System.Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Map(e, map));
                return nl;
            }
            if (IsEngineType(t) || (t.IsSerializable && !IsSystemType(t)))
            {
                var n2 = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n2;
                CopyFields(v, n2, map, true);
                return n2;
            }
            return v;   // anything else is shared
        }

        // A delegate bound to an object inside the copied tree is re-bound to the copy.
        static System.Delegate MapDelegate(System.Delegate d, Dictionary<object, object> map)
        {
            var list = d.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < list.Length; i++)
                if (list[i].Target is Object o && map.TryGetValue(o, out var n))
                {
                    list[i] = System.Delegate.CreateDelegate(list[i].GetType(), n, list[i].Method);
                    changed = true;
                }
            return changed ? System.Delegate.Combine(list) : d;
        }

        // Unity's defaults for serialized fields of a new component: null strings become "",
        // null arrays and lists become empty.
        public static void ApplySerializedDefaults(Component c)
        {
            for (var t = c.GetType(); t != null && !IsBase(t) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (!IsSerializedField(f)) continue;
                    var ft = f.FieldType;
                    // A null field whose type is a serializable custom class is left null here,
                    // while Unity gives such a field a new instance.
                    if (ft == typeof(string)) { if (f.GetValue(c) == null) f.SetValue(c, ""); }
                    else if (ft.IsArray) { if (f.GetValue(c) == null) f.SetValue(c, System.Array.CreateInstance(ft.GetElementType(), 0)); }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    { if (f.GetValue(c) == null) f.SetValue(c, System.Activator.CreateInstance(ft)); }
                }
        }
    }
}
