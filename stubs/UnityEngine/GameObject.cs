// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: components, activation with Awake/OnEnable/OnDisable, coroutines, InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every object that is not a template in one static live list, which Find,
    /// FindGameObjectWithTag and the frame loop all scan. SetActive, enabled and AddComponent run
    /// Awake, OnEnable and OnDisable immediately through Lifecycle rather than waiting for the next
    /// frame.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeSelfField = true, template;
        internal string scene;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool template)
        {
            this.name = name; this.template = template;
            scene = SceneManagement.SceneManager.SceneForNewObjects;
            tr = new Transform { go = this };
            components.Add(tr);
            if (!template) live.Add(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        internal bool ActiveChain => activeSelfField && (tr.parentField == null || tr.parentField.go.ActiveChain);
        public bool activeInHierarchy => !destroyed && !IsTemplate && ActiveChain;
        internal bool IsTemplate => template || (tr.parentField != null && tr.parentField.go.IsTemplate);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = AddComponentNoLifecycle(type, true);
            Lifecycle.Refresh(this, c);
            return c;
        }
        internal T AddComponentNoLifecycle<T>() where T : Component => (T)AddComponentNoLifecycle(typeof(T), true);
        internal Component AddComponentNoLifecycle(Type type, bool required)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform))
            {
                if (tr is RectTransform existing) return existing;
                var rt = new RectTransform { go = this };
                rt.CopyFrom(tr);
                tr.destroyed = true;
                components[0] = tr = rt;
                return rt;
            }
            if (required)
                for (var t = type; t != null; t = t.BaseType)
                    foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), false))
                        foreach (var need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                            if (need != null && GetComponent(need) == null && !need.IsAbstract) AddComponentNoLifecycle(need, true);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeSelfField) return;
                foreach (var c in g.components) if (c is T t && !c.destroyed) list.Add(t);
                foreach (var ch in g.tr.children) Walk(ch.go);
            }
            if (includeInactive || ActiveChain) Walk(this);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentField)
                if (t.go.ActiveChain) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        /// <summary>
        /// A method that no enabled component has is dropped silently here, unlike Unity, whose
        /// SendMessage logs an error by default when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null) => EngineMessages.Send(this, methodName, value == null ? new object[0] : new[] { value });

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.Trim('/').Split('/');
            foreach (var go in live.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.tr; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentField; ok = t != null && t.go.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.parentField == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// The tag is never checked against a list of defined tags, so an unknown tag simply gives
        /// null here, unlike Unity, which throws when the tag is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => live.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, liveEnabled;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set { if (enabledField == value) return; enabledField = value; if (go != null) Lifecycle.Refresh(go, this); }
        }
        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
        internal override bool IsEnabled => enabledField;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Coroutine.all.Add(c);
            c.Advance();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Coroutine.all.ToArray()) if (c.owner == this && c.root == routine) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, 0);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {GetType().Name}.{methodName} couldn't be called."); return; }
            IEnumerator Run()
            {
                yield return new WaitForSeconds(time);
                while (true)
                {
                    Lifecycle.Invoke(this, m, null);
                    if (repeatRate <= 0) yield break;
                    yield return new WaitForSeconds(repeatRate);
                }
            }
            var c = new Coroutine(this, Run()) { invoke = methodName };
            Coroutine.all.Add(c);
            c.Advance();
        }
    }
}
