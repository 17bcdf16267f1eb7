// Stand-in for Unity's Coroutine and yield instructions (WaitForSeconds, WaitForFixedUpdate, WaitForSecondsRealtime, CustomYieldInstruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Phase phase;
        internal int frame;
        internal float scaledUntil = float.MinValue;
        internal object waitFor;

        internal Coroutine() { }

        // True when the coroutine may resume in the given phase of the current frame.
        internal bool Ready(Phase p)
        {
            if (done || phase != p) return false;
            if (phase == Phase.Update && frame >= Time.frameCount) return false;
            if (Time.time < scaledUntil) return false;
            if (waitFor is Coroutine c) return c.done;
            if (waitFor is CustomYieldInstruction y) return !y.keepWaiting;
            return true;
        }

        // Runs the routine up to its next yield (nested IEnumerators run inside it, as Unity does).
        internal void Advance()
        {
            waitFor = null; scaledUntil = float.MinValue; phase = Phase.Update;
            int guard = 0;
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (++guard > 1000) break;
                    continue;
                }
                object y = top.Current;
                frame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: scaledUntil = Time.time + w.seconds; return;
                    case WaitForFixedUpdate _: phase = Phase.Fixed; return;
                    case Coroutine c: waitFor = c; return;
                    case CustomYieldInstruction ci: if (!ci.keepWaiting) continue; waitFor = ci; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: return;
                }
            }
            if (stack.Count == 0) Finish();
        }

        internal void Finish()
        {
            done = true;
            EngineLoop.coroutines.Remove(this);
        }
    }
}
