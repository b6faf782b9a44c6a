// Stand-in for Unity's UnityEvent family (UnityEngine.Events): listener lists that Invoke calls in the order they were added,
// after the persistent calls that the editor wires (here: an object definition's `[{ "target": "#Path", "type": "...", "method": "..." }]`).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Offers only AddListener and Invoke, so a listener added here can never be taken off, unlike
    /// Unity, whose events also have RemoveListener and RemoveAllListeners.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> listeners;
        [Serializable] internal class PersistentCall { public Object target; public string method, argument; }
        [SerializeField] List<PersistentCall> persistentCalls;

        internal void AddPersistent(Object target, string method, string argument) =>
            (persistentCalls ??= new List<PersistentCall>()).Add(new PersistentCall { target = target, method = method, argument = argument });

        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls?.ToArray() ?? Array.Empty<PersistentCall>())
            {
                if (call.target == null) continue;
                // A call with a fixed argument passes it (as the editor's static parameter); others pass the event's own.
                var given = call.argument != null ? new object[] { call.argument } : args;
                // A persistent call finds its target method by name through reflection and takes
                // the overload with the most parameters that still fit. Unity instead stores the
                // chosen method's exact signature.
                var m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == call.method && x.GetParameters().Length <= given.Length).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                if (m == null) { Debug.LogError($"UnityEvent: {call.target.GetType().Name} has no method {call.method}"); continue; }
                var ps = m.GetParameters();
                m.Invoke(call.target, given.Take(ps.Length).Select((a, i) => call.argument == null ? a
                    : ps[i].ParameterType.IsEnum ? Enum.Parse(ps[i].ParameterType, call.argument) : System.Convert.ChangeType(call.argument, ps[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray());
            }
        }

        protected void Add(Delegate d) { if (d != null) (listeners ??= new List<Delegate>()).Add(d); }
        protected Delegate[] Listeners => listeners?.ToArray() ?? Array.Empty<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in Listeners) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in Listeners) a(arg0); }
    }
}
