// Stand-in for Unity's Animator and its parameter and state types. Parameters are kept for real. With a controller (the
// stand-in-own field `controllerPath`: a Resources path of a JSON graph) the graph runs in the Animator's Update, one
// transition per layer per frame, and the states' StateMachineBehaviours get Unity's calls. No animation is played.
// Controller format:
// { "parameters": [ { "name": "StartRace", "type": "Trigger" }, { "name": "InMenu", "type": "Bool", "default": false } ],
//   "layers": [ { "name": "Base Layer", "defaultState": "Init",
//     "states": [ { "name": "Init", "length": 1, "behaviours": [ "Full.TypeName", { "type": "Full.TypeName", "fields": { } } ],
//                   "fields": { } },               // "fields" of the state apply to behaviours given by name only
//                 { "name": "Chest", "behaviours": [ ], "subStateMachine": { "defaultState": "A", "states": [ ],
//                   "transitions": [ { "from": "A", "to": "Exit" } ], "entryTransitions": [ ] } } ],
//     "transitions": [ { "from": "Init", "to": "Chest", "name": "ToChest", "hasExitTime": false, "exitTime": 1,
//                        "conditions": [ { "parameter": "StartRace", "mode": "If" }, { "parameter": "Mode", "mode": "Equals", "threshold": 2 } ] } ],
//     "anyStateTransitions": [ { "to": "Init", "canTransitionToSelf": false, "conditions": [ ] } ] } ] }
// Condition modes: If, IfNot (bools, triggers), Greater, Less, Equals, NotEqual (ints, floats). "to" names a state or
// sub-state machine of the same machine or an enclosing one, a dotted path, or "Exit" (leave the enclosing sub-state
// machine: its own transitions in the parent are tried, else the parent's default state). Entering a sub-state machine
// enters its entry transition whose conditions hold, else its default state. A transition with exit time is taken once the
// state has run exitTime × length seconds (length defaults to 1). Triggers in the conditions of a taken transition are consumed.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public struct AnimatorStateInfo
    {
        readonly string shortName, path;
        internal AnimatorStateInfo(string shortName, string path) { this.shortName = shortName; this.path = path; }
        public bool IsName(string name) => name != null && path != null && (name == shortName || name == path || path.EndsWith("." + name));
    }

    public struct AnimatorTransitionInfo
    {
        readonly string name, fromTo;
        internal AnimatorTransitionInfo(string name, string fromTo) { this.name = name; this.fromTo = fromTo; }
        public bool IsName(string name) => name != null && (name == this.name || name == fromTo);
    }

    public class Animator : Behaviour
    {
        [SerializeField] string controllerPath;
        Graph graph; // not copied by Instantiate: a clone starts from the controller afresh, as in Unity

        sealed class Param { public AnimatorControllerParameterType type; public float value; }

        sealed class Node
        {
            public string name, path, defaultState;
            public Node parent;
            public List<Node> children; // non-null for a (sub-)state machine
            public float length = 1f;
            public int hash;
            public JToken json;
            public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            public readonly List<Trans> transitions = new List<Trans>(), entry = new List<Trans>();
            public bool Within(Node machine) { for (var n = this; n != null; n = n.parent) if (n == machine) return true; return false; }
        }

        sealed class Trans
        {
            public string name, fromTo;
            public Node to, exitOf;
            public bool hasExitTime, toSelf = true;
            public float exitTime = 1f;
            public readonly List<(string p, string mode, float th)> conds = new List<(string, string, float)>();
        }

        sealed class Layer { public Node root, current; public float time; public readonly List<Trans> any = new List<Trans>(); public AnimatorTransitionInfo active; }

        sealed class Graph { public readonly Dictionary<string, Param> ps = new Dictionary<string, Param>(); public readonly List<Layer> layers = new List<Layer>(); }

        Graph G => graph ??= Load();

        public AnimatorControllerParameter[] parameters =>
            G.ps.Select(p => new AnimatorControllerParameter { name = p.Key, type = p.Value.type }).ToArray();

        public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 1f);
        public void ResetTrigger(string name) { if (G.ps.TryGetValue(name, out var p)) p.value = 0f; }
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public bool GetBool(string name) => G.ps.TryGetValue(name, out var p) && p.value != 0f;

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (!G.ps.TryGetValue(name, out var p)) G.ps[name] = p = new Param { type = type };
            p.value = value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            layerIndex < G.layers.Count && G.layers[layerIndex].current is Node n ? new AnimatorStateInfo(n.name, n.path) : default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => layerIndex < G.layers.Count ? G.layers[layerIndex].active : default;

        public void ForceStateNormalizedTime(float normalizedTime)
        {
            foreach (var l in G.layers) if (l.current != null) l.time = normalizedTime * l.current.length;
        }

        // ---- loading ----

        Graph Load()
        {
            var g = new Graph();
            if (string.IsNullOrEmpty(controllerPath)) return g;
            var asset = Resources.Load<TextAsset>(controllerPath);
            if (asset == null) { Debug.LogError($"Animator on '{name}': controller '{controllerPath}' not found"); return g; }
            var j = JObject.Parse(asset.text);
            foreach (var p in j["parameters"] ?? new JArray())
            {
                var type = Enum.Parse<AnimatorControllerParameterType>((string)p["type"], true);
                var d = p["default"];
                g.ps[(string)p["name"]] = new Param { type = type, value = d == null ? 0f : d.Type == JTokenType.Boolean ? ((bool)d ? 1f : 0f) : (float)d };
            }
            foreach (var lj in j["layers"] ?? new JArray())
            {
                var layer = new Layer { root = Build(lj, null, (string)lj["name"] ?? "Base Layer") };
                Wire(layer.root, layer.root);
                foreach (var t in lj["anyStateTransitions"] ?? new JArray()) layer.any.Add(MakeTrans(t, layer.root, layer.root, "AnyState"));
                g.layers.Add(layer);
            }
            return g;
        }

        Node Build(JToken j, Node parent, string nodeName)
        {
            var m = new Node { name = nodeName, parent = parent, path = parent == null ? nodeName : parent.path + "." + nodeName, children = new List<Node>(), json = j };
            m.hash = Hash(m.path);
            foreach (var s in j["states"] ?? new JArray())
            {
                string sn = (string)s["name"];
                var node = s["subStateMachine"] is JObject sub ? Build(sub, m, sn) : new Node { name = sn, parent = m, path = m.path + "." + sn };
                node.hash = Hash(node.path);
                node.length = (float?)s["length"] ?? 1f;
                foreach (var b in s["behaviours"] ?? new JArray()) AddBehaviour(node, b, b.Type == JTokenType.Object ? b["fields"] : s["fields"]);
                m.children.Add(node);
            }
            m.defaultState = (string)j["defaultState"] ?? m.children.FirstOrDefault()?.name;
            return m;
        }

        void AddBehaviour(Node node, JToken b, JToken fields)
        {
            string typeName = b.Type == JTokenType.Object ? (string)b["type"] : (string)b;
            var type = Fields.FindType(typeName);
            if (type == null || !typeof(StateMachineBehaviour).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"Animator '{controllerPath}': no StateMachineBehaviour type '{typeName}' for state '{node.path}'");
                return;
            }
            var behaviour = (StateMachineBehaviour)ScriptableObject.Create(type);
            behaviour.name = type.Name;
            if (fields is JObject f) GameObjectDefinition.SetFields(behaviour, f);
            Placeholders.Fill(behaviour, null, 0);
            node.behaviours.Add(behaviour);
        }

        void Wire(Node m, Node root)
        {
            foreach (var t in m.json["transitions"] ?? new JArray())
            {
                var from = m.children.FirstOrDefault(c => c.name == (string)t["from"]);
                if (from == null) { Debug.LogError($"Animator '{controllerPath}': no state '{t["from"]}' in '{m.path}'"); continue; }
                from.transitions.Add(MakeTrans(t, m, root, from.name));
            }
            foreach (var t in m.json["entryTransitions"] ?? new JArray()) m.entry.Add(MakeTrans(t, m, root, "Entry"));
            foreach (var c in m.children) if (c.children != null) Wire(c, root);
        }

        Trans MakeTrans(JToken j, Node scope, Node root, string fromName)
        {
            string to = (string)j["to"];
            var t = new Trans
            {
                name = (string)j["name"], fromTo = fromName + " -> " + to,
                hasExitTime = (bool?)j["hasExitTime"] ?? false, exitTime = (float?)j["exitTime"] ?? 1f, toSelf = (bool?)j["canTransitionToSelf"] ?? true,
            };
            if (to == "Exit") t.exitOf = scope;
            else
            {
                for (var m = scope; m != null && t.to == null; m = m.parent) t.to = m.children.FirstOrDefault(c => c.name == to);
                t.to ??= Find(root, to);
                if (t.to == null) Debug.LogError($"Animator '{controllerPath}': no state '{to}' for a transition in '{scope.path}'");
            }
            foreach (var c in j["conditions"] ?? new JArray())
                t.conds.Add(((string)c["parameter"], (string)c["mode"] ?? "If", (float?)c["threshold"] ?? 0f));
            return t;
        }

        static Node Find(Node m, string path)
        {
            foreach (var c in m.children)
            {
                if (c.path == path || c.path.EndsWith("." + path)) return c;
                if (c.children != null && Find(c, path) is Node n) return n;
            }
            return null;
        }

        static int Hash(string s) { unchecked { uint h = 2166136261; foreach (char ch in s) h = (h ^ ch) * 16777619; return (int)h; } }

        // ---- running ----

        // As in Unity, all layers are stepped first on the parameters of this moment, then the behaviours get their
        // messages, upper layer first: a trigger reset in one layer's message is still seen by another layer's transition.
        void Update()
        {
            var taken = G.layers.Select(Pick).ToArray();
            var leaves = G.layers.Select((l, i) => l.current == null ? (l.root.children.Count > 0 ? Enter(l.root) : null) : taken[i] != null ? Target(taken[i]) : null).ToArray();
            for (int i = 0; i < G.layers.Count; i++) StepLayer(i, G.layers[i], taken[i], leaves[i]);
        }

        Trans Pick(Layer l)
        {
            if (l.current == null) return null;
            l.time += Time.deltaTime;
            return l.any.FirstOrDefault(a => a.to != null && (a.toSelf || !l.current.Within(a.to)) && Holds(a, l))
                   ?? l.current.transitions.FirstOrDefault(a => Holds(a, l));
        }

        void StepLayer(int index, Layer l, Trans t, Node leaf)
        {
            if (l.current != null && t == null) return;
            Go(index, l, t, leaf);
        }

        bool Holds(Trans t, Layer l)
        {
            if (t.to == null && t.exitOf == null) return false;
            if (t.hasExitTime && (l == null || l.time < t.exitTime * l.current.length)) return false;
            foreach (var (p, mode, th) in t.conds)
            {
                float v = G.ps.TryGetValue(p, out var prm) ? prm.value : 0f;
                bool ok = mode switch
                {
                    "If" => v != 0f, "IfNot" => v == 0f, "Greater" => v > th, "Less" => v < th,
                    "Equals" => v == th, "NotEqual" => v != th, _ => false,
                };
                if (!ok) return false;
            }
            return true;
        }

        void Consume(Trans t)
        {
            foreach (var c in t.conds)
                if (G.ps.TryGetValue(c.p, out var p) && p.type == AnimatorControllerParameterType.Trigger) p.value = 0f;
        }

        // The state a taken transition leads to, following Exit nodes and sub-state machine entries.
        Node Target(Trans t)
        {
            Consume(t);
            if (t.to != null) return Enter(t.to);
            var m = t.exitOf;
            if (m.parent == null) return Enter(m);
            var next = m.transitions.FirstOrDefault(x => Holds(x, null));
            return next != null ? Target(next) : Enter(m.parent);
        }

        Node Enter(Node n)
        {
            while (n.children != null)
            {
                var e = n.entry.FirstOrDefault(x => x.to != null && Holds(x, null));
                if (e != null) Consume(e);
                var next = e?.to ?? n.children.FirstOrDefault(c => c.name == n.defaultState);
                if (next == null) { Debug.LogError($"Animator '{controllerPath}': no default state in '{n.path}'"); return n.children.Count > 0 ? n.children[0] : null; }
                n = next;
            }
            return n;
        }

        void Go(int index, Layer l, Trans t, Node leaf)
        {
            if (leaf == null || leaf.children != null) return;
            var old = l.current;
            l.active = t == null ? default : new AnimatorTransitionInfo(t.name, t.fromTo);
            l.current = leaf;
            l.time = 0f;
            // As in Unity, the next state is entered when the transition starts and the previous
            // one is left when it ends: an instant transition calls OnStateEnter before OnStateExit.
            var entered = new List<Node>();
            for (var m = leaf.parent; m?.parent != null && (old == null || !old.Within(m)); m = m.parent) entered.Insert(0, m);
            foreach (var m in entered)
                foreach (var b in m.behaviours.ToArray()) Safe(() => b.OnStateMachineEnter(this, m.hash));
            Debug.Log($"Animator '{name}': {leaf.path}");
            var enterInfo = new AnimatorStateInfo(leaf.name, leaf.path);
            Call(leaf, b => b.OnStateEnter(this, enterInfo, index));
            if (old != null)
            {
                var info = new AnimatorStateInfo(old.name, old.path);
                Call(old, b => b.OnStateExit(this, info, index));
                for (var m = old.parent; m?.parent != null && !leaf.Within(m); m = m.parent)
                    foreach (var b in m.behaviours.ToArray()) Safe(() => b.OnStateMachineExit(this, m.hash));
            }
            l.active = default;
        }

        // A state's own behaviours, then those of each enclosing state machine.
        void Call(Node state, Action<StateMachineBehaviour> call)
        {
            for (var n = state; n != null; n = n.parent)
                foreach (var b in n.behaviours.ToArray()) Safe(() => call(b));
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
