// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, WaitForSecondsRealtime, ...), AsyncOperation, and WWW/WWWForm (no network: a WWW completes on a later frame with an error).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => !Time.RealReached(until);
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress only jumps from 0 to 1, never reporting partial progress as Unity does.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Fixed, Normal, EndOfFrame }
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string invoke;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        Phase phase;
        int frame;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; all.Remove(this); }

        bool Ready(Phase p)
        {
            if (p != phase) return false;
            switch (waitFor)
            {
                case WaitForSeconds _: return Time.Reached(until) && EngineLoop.FrameCount > frame;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case WaitForFixedUpdate _: case WaitForEndOfFrame _: return true;
                default: return EngineLoop.FrameCount > frame;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { stack.Push(nested); continue; }
                waitFor = cur;
                frame = EngineLoop.FrameCount;
                phase = cur is WaitForFixedUpdate ? Phase.Fixed : cur is WaitForEndOfFrame ? Phase.EndOfFrame : Phase.Normal;
                if (cur is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }

        internal static void Run(Phase p)
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                bool ready;
                try { ready = c.Ready(p); } catch (Exception e) { Debug.LogException(e); c.Stop(); continue; }
                if (ready) c.Advance();
            }
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        public string url { get; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// No request is ever sent; text and bytes are always empty, and every WWW ends with an
        /// error on a later frame.
        /// </summary>
        public string text => "";
        public byte[] bytes => new byte[0];
        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            EngineLoop.Post(() => { error = "Cannot resolve destination host (no network in this build)"; isDone = true; });
        }
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Does nothing, so the texture is left as it was, unlike Unity, which loads the downloaded
        /// image into it.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex) { }
        public void Dispose() { }
    }
}
