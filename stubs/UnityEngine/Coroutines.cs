// Stand-in for the Unity engine's coroutines and yield instructions; not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    /// <summary>Yielding one waits until keepWaiting is false (checked once a frame after Update).</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>A running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        /// <summary>Nested IEnumerators yielded by the routine run inside it, innermost on top.</summary>
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone;
        internal object mWait;
        internal int mReadyFrame;
        internal double mReadyTime;
        internal readonly List<Coroutine> mWaiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    /// <summary>The coroutine scheduler, driven by EngineLoop.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> sAll = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { mOwner = owner };
            c.mStack.Push(routine);
            sAll.Add(c);
            Step(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in sAll)
                if ((object)c.mOwner == owner) c.mDone = true;
        }

        internal static void Clear() { sAll.Clear(); }

        /// <summary>Runs the coroutine until its next wait (or its end).</summary>
        private static void Step(Coroutine c)
        {
            while (!c.mDone)
            {
                IEnumerator top = c.mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.mDone = true; return; }
                if (c.mDone) return;
                if (!more)
                {
                    c.mStack.Pop();
                    if (c.mStack.Count == 0) { Finish(c); return; }
                    continue;
                }
                if (Wait(c, top.Current)) return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it goes on at once.</summary>
        private static bool Wait(Coroutine c, object y)
        {
            c.mWait = y;
            c.mReadyFrame = Time.frameCount + 1;
            c.mReadyTime = y is WaitForSeconds w ? Time.sTime + w.mSeconds : 0;
            switch (y)
            {
                case Coroutine inner:
                    if (inner.mDone) return false;
                    inner.mWaiters.Add(c);
                    return true;
                case CustomYieldInstruction custom:
                    return custom.keepWaiting;
                case IEnumerator nested:
                    c.mStack.Push(nested);
                    return false;
                default:
                    return true;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.mDone = true;
            foreach (Coroutine w in c.mWaiters.ToArray())
                if (!w.mDone) Step(w);
        }

        /// <summary>After Update: resumes coroutines whose wait is over.</summary>
        internal static void Tick()
        {
            foreach (Coroutine c in sAll.ToArray())
            {
                if (c.mDone) continue;
                bool ready;
                switch (c.mWait)
                {
                    case Coroutine _: ready = false; break;
                    case CustomYieldInstruction custom: ready = !custom.keepWaiting; break;
                    default: ready = Time.frameCount >= c.mReadyFrame && Time.sTime >= c.mReadyTime; break;
                }
                if (ready) Step(c);
            }
            sAll.RemoveAll(c => c.mDone);
        }
    }
}
