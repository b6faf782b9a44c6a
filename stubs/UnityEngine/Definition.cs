// Stand-in for the editor's scenes, prefabs and asset wiring: the plain object definition format (GameObjectDefinition), blank placeholders for unassigned serialized references, and Unity's Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class GameObjectDefinition
    {
        public static GameObject Build(string json, Transform parent = null)
        {
            // Every root exists before the first Awake, as in a loaded scene.
            var tok = JToken.Parse(json);
            var roots = (tok is JArray a ? a.OfType<JObject>() : new[] { (JObject)tok }).Select(d => Create(d, parent, false, true)).ToList();
            foreach (var r in roots) Lifecycle.Refresh(r);
            return roots.FirstOrDefault();
        }

        internal static void SetFields(object target, JObject fields, GameObject root = null) => Fields.Apply(target, fields, root);

        internal static GameObject Create(JObject def, Transform parent, bool template, bool deferAwake = false)
        {
            var pending = new List<(Component comp, JObject fields)>();
            var root = Make(def, parent, template, pending);
            foreach (var (comp, fields) in pending) Fields.Apply(comp, fields, root);
            foreach (var (comp, _) in pending) Placeholders.Fill(comp, comp, 0);
            if (!template && !deferAwake) Lifecycle.Refresh(root);
            return root;
        }

        static GameObject Make(JObject def, Transform parent, bool template, List<(Component, JObject)> pending)
        {
            var go = new GameObject((string)def["name"] ?? "GameObject", template);
            if (parent != null) go.transform.SetParentNoRefresh(parent, false);
            if (def["active"] != null) go.activeSelfField = (bool)def["active"];
            if (def["tag"] != null) go.tag = (string)def["tag"];
            var layer = def["layer"];
            if (layer != null) go.layer = layer.Type == JTokenType.Integer ? (int)layer : LayerMask.NameToLayer((string)layer);
            var t = go.transform;
            if (def["position"] is JArray p) t.lp = (Vector3)Fields.Convert(p, typeof(Vector3), null);
            if (def["rotation"] is JArray r) t.lr = Quaternion.Euler((Vector3)Fields.Convert(r, typeof(Vector3), null));
            if (def["scale"] is JArray s) t.ls = (Vector3)Fields.Convert(s, typeof(Vector3), null);
            var mine = new HashSet<Component>();
            foreach (var cdef in (def["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var type = Fields.FindType((string)cdef["type"]);
                if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError($"Definition '{go.name}': unknown component type {cdef["type"]}"); continue; }
                var comp = go.components.FirstOrDefault(c => c.GetType() == type && !mine.Contains(c)) ?? go.AddComponentNoLifecycle(type, true);
                mine.Add(comp);
                if (cdef["enabled"] != null)
                {
                    if (comp is Behaviour b) b.enabledField = (bool)cdef["enabled"];
                    else if (comp is Renderer rr) rr.enabled = (bool)cdef["enabled"];
                }
                if (cdef["fields"] is JObject f) pending.Add((comp, f));
                else pending.Add((comp, new JObject()));
            }
            foreach (var child in (def["children"] as JArray ?? new JArray()).OfType<JObject>())
                Make(child, go.transform, template, pending);
            return go;
        }
    }

    // Sets fields and properties from definition values (numbers, strings, enums, vectors, colours, arrays, "#path" references, "@resource" loads).
    internal static class Fields
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (types.TryGetValue(name, out var t)) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                       .FirstOrDefault(x => x.FullName?.Replace('+', '.') == name || x.Name == name);
            if (t != null) types[name] = t;
            return t;
        }

        internal static Type MemberType(MemberInfo m) => m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;

        static MemberInfo FindMember(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null) return f;
                var p = t.GetProperty(name, All);
                if (p != null && p.CanWrite) return p;
            }
            return null;
        }

        internal static void Apply(object target, JObject fields, GameObject root)
        {
            foreach (var prop in fields.Properties())
            {
                var m = FindMember(target.GetType(), prop.Name);
                if (m == null) { Debug.LogWarning($"Definition: {target.GetType().Name} has no member '{prop.Name}'"); continue; }
                try
                {
                    var v = Convert(prop.Value, MemberType(m), root);
                    if (m is FieldInfo f) f.SetValue(target, v); else ((PropertyInfo)m).SetValue(target, v);
                }
                catch (Exception e) { Debug.LogError($"Definition: cannot set {target.GetType().Name}.{prop.Name}: {e.Message}"); }
            }
        }

        static float F(JToken a, int i, float d = 0) => a.Count() > i ? (float)a[i] : d;

        internal static object Convert(JToken tok, Type type, GameObject root)
        {
            if (tok == null || tok.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (tok.Type == JTokenType.String && !(type == typeof(string)) && (typeof(Object).IsAssignableFrom(type) || type.IsInterface))
            {
                var s = (string)tok;
                if (s.StartsWith("@")) { var r = Resources.Load(s.Substring(1), typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) ? type : typeof(GameObject)); return Pick(r, type); }
                if (s.StartsWith("#"))
                {
                    var t = s.Length == 1 ? root?.transform : root?.transform.Find(s.Substring(1).TrimStart('/'));
                    if (t == null) { Debug.LogWarning($"Definition: no object at '{s}' under '{root?.name}'"); return null; }
                    return Pick(t.gameObject, type);
                }
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && tok is JArray calls)
            {
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                foreach (JObject c in calls.OfType<JObject>())
                    if (Convert(c["target"], FindType((string)c["type"]) ?? typeof(GameObject), root) is Object target) ev.AddPersistent(target, (string)c["method"], (string)c["argument"]);
                return ev;
            }
            if (type == typeof(Vector2)) return new Vector2(F(tok, 0), F(tok, 1));
            if (type == typeof(Vector3)) return new Vector3(F(tok, 0), F(tok, 1), F(tok, 2));
            if (type == typeof(Quaternion)) return Quaternion.Euler(F(tok, 0), F(tok, 1), F(tok, 2));
            if (type == typeof(Color)) return new Color(F(tok, 0), F(tok, 1), F(tok, 2), F(tok, 3, 1));
            if (type == typeof(Color32)) return new Color32((byte)F(tok, 0), (byte)F(tok, 1), (byte)F(tok, 2), (byte)F(tok, 3, 255));
            if (type == typeof(Rect)) return new Rect(F(tok, 0), F(tok, 1), F(tok, 2), F(tok, 3));
            if (type.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (long)tok);
            if (type.IsArray && tok is JArray arr)
            {
                var et = type.GetElementType();
                var a = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], et, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && tok is JArray larr)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in larr) list.Add(Convert(e, type.GetGenericArguments()[0], root));
                return list;
            }
            if (tok is JObject obj && !type.IsPrimitive && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && Cloner.HasCtor(type) && !(type.Namespace ?? "").StartsWith("System"))
            {
                var inst = Activator.CreateInstance(type, true);
                Apply(inst, obj, root);
                return inst;
            }
            return tok.ToObject(type);
        }

        static object Pick(object found, Type type)
        {
            if (found == null || type.IsInstanceOfType(found)) return found;
            var go = found as GameObject ?? (found as Component)?.gameObject;
            if (go == null) return null;
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            return go.GetComponent(type) ?? (object)go.components.FirstOrDefault(type.IsInstanceOfType);
        }
    }

    // The one place that stands in for the editor's wiring of serialized references that no definition assigns.
    internal static class Placeholders
    {
        const int MaxTemplateDepth = 2;

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static void Fill(object target, Component owner, int depth)
        {
            foreach (var f in Cloner.Fields(target.GetType()))
            {
                if (Cloner.IsEngine(f.DeclaringType) || !Serialized(f)) continue;
                var v = f.GetValue(target);
                if (v is Object o ? !(o == null) : v != null) continue;
                var value = Make(f.FieldType, f.Name, owner, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Make(Type ft, string name, Component owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (!typeof(Object).IsAssignableFrom(ft))
                return ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute)) && !(ft.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(ft)
                    && Cloner.HasCtor(ft) ? Activator.CreateInstance(ft, true) : null;
            if (ft == typeof(GameObject)) return owner == null ? null : Child(owner, name).gameObject;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (Cloner.IsEngine(ft))
                {
                    if (owner == null) return null;
                    var concrete = ft.IsAbstract ? ft.Assembly.GetTypes().Where(t => ft.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault() : ft;
                    if (concrete == null) return null;
                    return Child(owner, name).gameObject.AddComponentNoLifecycle(concrete, true);
                }
                if (ft.IsAbstract || depth >= MaxTemplateDepth) return null;
                var tpl = new GameObject(name, true);
                var c = tpl.AddComponentNoLifecycle(ft, true);
                foreach (var each in tpl.components.ToArray()) Fill(each, each, depth + 1);
                return c;
            }
            if (!Cloner.IsEngine(ft) || ft == typeof(Object) || ft.IsAbstract || typeof(ScriptableObject).IsAssignableFrom(ft) || !Cloner.HasCtor(ft)) return null;
            var art = (Object)Activator.CreateInstance(ft, true);
            art.name = name;
            return art;
        }

        static Transform Child(Component owner, string name)
        {
            var child = new GameObject(name, owner.gameObject.IsTemplate);
            child.transform.SetParentNoRefresh(owner.transform, false);
            return child.transform;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly string[] exts = { "", ".json", ".txt", ".csv", ".bytes", ".xml" };
        internal static void Reset() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (cache.TryGetValue((path, type), out var hit) && hit != null) return hit;
            var root = Path.Combine(AppContext.BaseDirectory, "Resources");
            // Assets are read from a Resources folder beside the program, trying the bare path and
            // then each listed extension in order, so "levels/a" finds "levels/a.json" before
            // "levels/a.txt".
            var file = exts.Select(e => Path.Combine(root, path + e)).FirstOrDefault(File.Exists);
            var text = file != null ? File.ReadAllText(file) : null;
            var leaf = path.Split('/').Last();
            Object result = null;
            JObject json = null;
            if (text != null && file.EndsWith(".json")) try { json = JObject.Parse(text); } catch { }
            bool isDef = json != null && (json["components"] != null || json["children"] != null);
            // A JSON file with components or children loads as a template GameObject built from
            // the definition.
            if (isDef && (type == typeof(Object) || type == typeof(GameObject)))
                result = type == typeof(Object) ? Load(path, typeof(GameObject)) : GameObjectDefinition.Create(json, null, true);
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && json != null)
            {
                var so = ScriptableObject.Create(type);
                so.name = leaf;
                Fields.Apply(so, json, null);
                Placeholders.Fill(so, null, 0);
                result = so;
            }
            else if (text != null && (type == typeof(Object) || type == typeof(TextAsset))) result = new TextAsset(text) { name = leaf };
            else if (Cloner.IsEngine(type) && !type.IsAbstract && type != typeof(TextAsset) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && type != typeof(Object)
                     && Cloner.HasCtor(type))
            {
                // When nothing matches, an engine type with a usable constructor still comes back
                // as a blank object named after the last path part, where Unity returns null for a
                // missing asset.
                result = (Object)Activator.CreateInstance(type, true);
                result.name = leaf;
            }
            // Results are cached by path and type, so a second load returns the same object until
            // Reset clears the cache.
            if (result != null) cache[(path, type)] = result;
            return result;
        }
    }
}
