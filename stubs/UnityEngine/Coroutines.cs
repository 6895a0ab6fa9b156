// Stand-in for Unity's coroutine scheduler and yield instructions (engine host, not rebuilt).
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

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitTime;
        float until = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Other, Async }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal float until;
        internal int yieldFrame;
        internal Coroutine waitingFor;
        internal AsyncOperation waitingOp;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal bool done;
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started because the routine is null"); return null; }
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (ReferenceEquals(owner, null) || owner.gameObject == null ? "null" : owner.gameObject.name) + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == owner && !c.done) Finish(c, false);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in all.ToArray())
                if (ReferenceEquals(c.owner, owner) && !c.done) Finish(c, false);
        }

        static void Finish(Coroutine c, bool resumeWaiters)
        {
            c.done = true;
            c.stack.Clear();
            all.Remove(c);
            if (!resumeWaiters) return;
            foreach (Coroutine w in c.waiters.ToArray())
                if (!w.done && w.waitingFor == c) { w.waitingFor = null; Advance(w); }
            c.waiters.Clear();
        }

        // Runs the coroutine until its next yield.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { Finish(c, false); return; }
                if (c.stack.Count == 0) { Finish(c, true); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c, true);
                    return;
                }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                c.yieldFrame = Time.frameCount;
                switch (y)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        c.wait = Coroutine.Wait.Other;
                        c.waitingFor = other;
                        other.waiters.Add(c);
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.wait = Coroutine.Wait.Async;
                        c.waitingOp = op;
                        return;
                    case WaitForSeconds ws:
                        c.wait = Coroutine.Wait.Seconds;
                        c.until = Time.time + ws.seconds;
                        return;
                    // Null and any other yielded object resume after one frame here; Unity gives
                    // WaitForEndOfFrame and WaitForFixedUpdate their own timing.
                    default:
                        c.wait = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        // Resumes the coroutines whose wait is over (after Update, as Unity does).
        internal static void Resume()
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done) continue;
                bool go;
                switch (c.wait)
                {
                    case Coroutine.Wait.Frame: go = c.yieldFrame < Time.frameCount; break;
                    case Coroutine.Wait.Seconds: go = c.yieldFrame < Time.frameCount && Time.time >= c.until; break;
                    case Coroutine.Wait.Async: go = c.waitingOp.isDone; break;
                    default: go = false; break;
                }
                if (!go) continue;
                c.waitingOp = null;
                c.wait = Coroutine.Wait.Frame;
                Advance(c);
            }
        }

        internal static void Reset() => all.Clear();
    }
}
