// Stand-in for Unity's coroutine scheduler and yield instructions (WaitForSeconds, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutines.Wait wait;
        internal int waitFrame;
        internal double waitUntil;
        internal object waitObject;
        internal bool done;
        internal List<Coroutine> waiters;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        /// <summary>
        /// No constructor sets this field, so seconds is always 0 and only the implicit
        /// parameterless constructor exists. Unity's WaitForSeconds takes the delay in its
        /// constructor, so Unity code such as new WaitForSeconds(2f) does not compile against this
        /// stub. A yield of this object resumes on the next frame, because its due time equals the
        /// time at which it was yielded.
        /// </summary>
        internal readonly float seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double until = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartupAsDouble + waitTime;
                if (Time.realtimeSinceStartupAsDouble < until) return true;
                until = -1;
                return false;
            }
        }

        public override void Reset() { until = -1; }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool allowActivation = true;
        internal bool finished;
        internal float progressValue;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone => finished;
        public float progress => finished ? 1f : progressValue;

        public bool allowSceneActivation
        {
            get => allowActivation;
            set { allowActivation = value; OnAllowActivationChanged(); }
        }

        internal virtual void OnAllowActivationChanged() { }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (finished) { value?.Invoke(this); return; }
                completedHandlers += value;
            }
            remove { completedHandlers -= value; }
        }

        internal void Complete()
        {
            if (finished) return;
            finished = true;
            progressValue = 1f;
            var handlers = completedHandlers;
            completedHandlers = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Async, Child }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            owner.coroutines.Add(c);
            running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.done) return;
            Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            c.owner?.coroutines.Remove(c);
            running.Remove(c);
            if (c.waiters == null) return;
            var waiters = c.waiters.ToArray();
            c.waiters = null;
            foreach (var w in waiters)
            {
                if (w.done || w.wait != Wait.Child || w.waitObject != c) continue;
                w.wait = Wait.None;
                w.waitObject = null;
                Step(w);
            }
        }

        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                c.waitFrame = Time.frameCount;
                switch (y)
                {
                    case null:
                        c.wait = Wait.NextFrame;
                        return;
                    case WaitForSeconds w:
                        c.wait = Wait.Seconds;
                        c.waitUntil = Time.timeAsDouble + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.wait = Wait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.wait = Wait.FixedUpdate;
                        return;
                    case Coroutine child:
                        if (child.done) continue;
                        c.wait = Wait.Child;
                        c.waitObject = child;
                        (child.waiters ??= new List<Coroutine>()).Add(c);
                        return;
                    case AsyncOperation op:
                        c.wait = Wait.Async;
                        c.waitObject = op;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        c.wait = Wait.NextFrame;
                        return;
                }
            }
        }

        internal static void TickAfterUpdate()
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                bool resume = false;
                switch (c.wait)
                {
                    case Wait.NextFrame: resume = Time.frameCount > c.waitFrame; break;
                    case Wait.Seconds: resume = Time.frameCount > c.waitFrame && Time.timeAsDouble >= c.waitUntil - 1e-9; break;
                    case Wait.Async: resume = ((AsyncOperation)c.waitObject).isDone && Time.frameCount > c.waitFrame; break;
                    case Wait.None: resume = true; break;
                }
                if (!resume) continue;
                c.wait = Wait.None;
                c.waitObject = null;
                Step(c);
            }
        }

        internal static void TickKind(Wait kind)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || c.wait != kind) continue;
                c.wait = Wait.None;
                Step(c);
            }
        }

        internal static void ResetAll()
        {
            foreach (var c in running.ToArray()) Finish(c);
            running.Clear();
        }
    }
}
