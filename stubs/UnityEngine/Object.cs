// Stand-in for Unity's Object (names, null-on-destroy, Destroy, Instantiate with reference remapping, Find*), ScriptableObject, TextAsset and HideFlags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an == bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!(obj is null)) EngineLoop.pendingDestroys.Add((obj, Time.time + t)); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.scene = SceneManagement.SceneManager.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only GameObjects in GameObject.live and their components are scanned, so a
        /// ScriptableObject, TextAsset or other object outside a scene is never returned, unlike
        /// Unity, which returns any loaded object of the type.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.live.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T t) list.Add(t);
                foreach (var c in go.components) if (c is T tc && !c.destroyed) list.Add(tc);
            }
            return list.ToArray();
        }

        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool place, Vector3 pos = default, Quaternion rot = default)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Cloner.CopyFields(original, copy, new Dictionary<object, object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = Cloner.CloneTree(srcGo, null, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) Cloner.CopyFields(sc, (Component)pair.Value, map, 0);
            if (parent != null) root.transform.SetParentNoRefresh(parent, false);
            else { var st = srcGo.transform; root.transform.lp = st.position; root.transform.lr = st.rotation; root.transform.ls = st.lossyScale; }
            if (place) { root.transform.position = pos; root.transform.rotation = rot; }
            Lifecycle.Refresh(root);
            return (Object)map[original];
        }
    }

    // Copies serialized state from an original to its clone, remapping references inside the cloned hierarchy.
    internal static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, activeSelfField = src.activeSelfField };
            map[src] = go;
            if (src.transform is RectTransform srt) { var rt = go.AddComponentNoLifecycle<RectTransform>(); rt.sizeDelta = srt.sizeDelta; rt.pivot = srt.pivot; }
            var t = go.transform; var st = src.transform;
            map[st] = t;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) t.SetParentNoRefresh(parent, false);
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var nc = go.AddComponentNoLifecycle(c.GetType(), false);
                map[c] = nc;
            }
            foreach (var child in st.children.ToArray()) CloneTree(child.gameObject, t, map);
            return go;
        }

        static bool Serialized(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engine) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        internal static bool HasCtor(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is Behaviour sb && dst is Behaviour db) db.enabledField = sb.enabledField;
            foreach (var f in Fields(src.GetType()))
            {
                bool engine = IsEngine(f.DeclaringType);
                if (!Serialized(f, engine)) continue;
                if (engine && !f.IsDefined(typeof(SerializeField)) && !Simple(f.FieldType) && !typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static bool Simple(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // Nesting deeper than 8 levels becomes null in this stub, while Unity's serializer
            // stops at a depth of 10.
            if (depth > 8) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (!t.IsDefined(typeof(SerializableAttribute)) || typeof(Delegate).IsAssignableFrom(t) || t.Namespace?.StartsWith("System") == true) return v is ValueType ? v : null;
            var copy = t.IsValueType || HasCtor(t)
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t))
                if (!f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        internal static ScriptableObject Create(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public class TextAsset : Object
    {
        readonly string _text;
        internal TextAsset(string text) { _text = text; }
        public string text => _text;
        /// <summary>
        /// Always the UTF-8 encoding of the stored text, unlike Unity, whose bytes are the raw
        /// contents of the file, so binary data cannot be carried through this stub.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(_text);
        public override string ToString() => _text;
    }
}
