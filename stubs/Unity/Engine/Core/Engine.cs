// Stand-in for Unity's native engine core: the object registry, the MonoBehaviour lifecycle and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        private static readonly object gate = new object();
        private static List<Object> live = new List<Object>();
        private static int deadCount;
        private static long nextSequence;
        private static readonly List<MonoBehaviour> enabledBehaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<(Object obj, double due)> timedDestroys = new List<(Object, double)>();
        private static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        private static readonly List<MonoBehaviour> invokers = new List<MonoBehaviour>();

        internal sealed class InvokeTimer
        {
            internal string method;
            internal double due;
            internal float repeat;
        }

        internal sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            internal MethodInfo OnApplicationQuit, OnApplicationFocus, OnApplicationPause, OnTransformParentChanged, OnGUI;
        }

        // ---- registry -----------------------------------------------------------------------------------------
        internal static void Register(Object o)
        {
            lock (gate) live.Add(o);
        }

        internal static void Unregister(Object o)
        {
            lock (gate)
            {
                deadCount++;
                if (deadCount > 256 && deadCount > live.Count / 2)
                {
                    live = live.FindAll(x => !x.destroyed);
                    deadCount = 0;
                }
            }
        }

        internal static Object[] Snapshot()
        {
            lock (gate) return live.ToArray();
        }

        internal static Object FindById(int id)
        {
            lock (gate)
                foreach (var o in live) if (o.instanceId == id && !o.destroyed) return o;
            return null;
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (var o in Snapshot()) if (o is GameObject g && !g.destroyed && !IsAsset(g)) yield return g;
        }

        internal static bool IsAsset(GameObject g)
        {
            for (var t = g.transformRef; t != null; t = t.parentRef) if (t.go.isAsset) return true;
            return false;
        }

        internal static List<GameObject> RootsOf(SceneData scene)
        {
            var roots = new List<GameObject>();
            foreach (var g in LiveGameObjects())
                if (g.transformRef.parentRef == null && g.sceneData == scene) roots.Add(g);
            return roots;
        }

        private static bool Visible(Object o, bool includeInactive)
        {
            if (o.destroyed) return false;
            GameObject g = o as GameObject ?? (o as Component)?.go;
            if (g == null) return !(o is Component);
            if (g.destroyed || IsAsset(g)) return false;
            return includeInactive || g.activeInHierarchy;
        }

        internal static List<T> Find<T>(bool includeInactive, bool sort) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Snapshot()) if (o is T t && Visible(o, includeInactive)) list.Add(t);
            if (sort) list.Sort((a, b) => a.instanceId.CompareTo(b.instanceId));
            return list;
        }

        internal static T FindFirst<T>(bool includeInactive) where T : Object
        {
            foreach (var o in Snapshot()) if (o is T t && Visible(o, includeInactive)) return t;
            return null;
        }

        // ---- messages -----------------------------------------------------------------------------------------
        internal static Messages MessagesOf(Type type)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue(type, out var m)) return m;
                m = new Messages
                {
                    Awake = Lookup(type, "Awake"),
                    OnEnable = Lookup(type, "OnEnable"),
                    Start = Lookup(type, "Start"),
                    Update = Lookup(type, "Update"),
                    LateUpdate = Lookup(type, "LateUpdate"),
                    FixedUpdate = Lookup(type, "FixedUpdate"),
                    OnDisable = Lookup(type, "OnDisable"),
                    OnDestroy = Lookup(type, "OnDestroy"),
                    OnApplicationQuit = Lookup(type, "OnApplicationQuit"),
                    OnApplicationFocus = Lookup(type, "OnApplicationFocus", typeof(bool)),
                    OnApplicationPause = Lookup(type, "OnApplicationPause", typeof(bool)),
                    OnTransformParentChanged = Lookup(type, "OnTransformParentChanged"),
                    OnGUI = Lookup(type, "OnGUI"),
                };
                messageCache[type] = m;
                return m;
            }
        }

        private static MethodInfo Lookup(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                var m = t.GetMethod(name, flags, null, args, null);
                if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
            }
            return null;
        }

        internal static object Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
            return null;
        }

        // ---- behaviours ---------------------------------------------------------------------------------------
        internal static void InitBehaviour(MonoBehaviour mb)
        {
            mb.sequence = ++nextSequence;
            var order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(mb.GetType(), typeof(DefaultExecutionOrder), true);
            mb.executionOrder = order?.order ?? 0;
        }

        private static int Compare(MonoBehaviour a, MonoBehaviour b)
        {
            int c = a.executionOrder.CompareTo(b.executionOrder);
            // Scripts with equal execution order run in creation order here, which Unity does not
            // guarantee.
            return c != 0 ? c : a.sequence.CompareTo(b.sequence);
        }

        private static void AddEnabled(MonoBehaviour mb)
        {
            int lo = 0, hi = enabledBehaviours.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (Compare(enabledBehaviours[mid], mb) < 0) lo = mid + 1; else hi = mid;
            }
            enabledBehaviours.Insert(lo, mb);
        }

        private static void DoEnable(Behaviour b)
        {
            b.enabledLive = true;
            if (b is MonoBehaviour mb)
            {
                AddEnabled(mb);
                Call(mb, MessagesOf(mb.GetType()).OnEnable);
                if (!mb.started && !mb.startQueued && !mb.destroyed)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
            }
            else b.OnEngineEnable();
        }

        private static void DoDisable(Behaviour b)
        {
            b.enabledLive = false;
            if (b is MonoBehaviour mb)
            {
                enabledBehaviours.Remove(mb);
                Call(mb, MessagesOf(mb.GetType()).OnDisable);
            }
            else b.OnEngineDisable();
        }

        private static void Wake(Component c)
        {
            if (c.destroyed || c.go == null || !c.go.activeInHierarchy) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, MessagesOf(mb.GetType()).Awake);
                }
                if (mb.enabledSelf && !mb.enabledLive && !mb.destroyed && mb.go.activeInHierarchy) DoEnable(mb);
            }
            else if (c is Behaviour b)
            {
                b.awoken = true;
                if (b.enabledSelf && !b.enabledLive) DoEnable(b);
            }
        }

        internal static void ActivateComponent(Component c) => Wake(c);

        internal static void Activate(GameObject root) => Activate(new[] { root });

        internal static void Activate(GameObject[] roots)
        {
            var batch = new List<Component>();
            foreach (var root in roots)
                foreach (var g in GameObject.Walk(root, false)) batch.AddRange(g.components);
            var monos = new List<MonoBehaviour>();
            foreach (var c in batch) if (c is MonoBehaviour mb) monos.Add(mb);
            monos.Sort(Compare);
            int next = 0;
            // Engine components first keep their hierarchy order; scripts follow by execution order.
            foreach (var c in batch) if (!(c is MonoBehaviour)) Wake(c);
            for (; next < monos.Count; next++) Wake(monos[next]);
        }

        internal static void Deactivate(GameObject root)
        {
            var stack = new Stack<Transform>();
            stack.Push(root.transformRef);
            var batch = new List<Component>();
            bool first = true;
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!first && !t.go.activeSelfFlag) continue;
                first = false;
                batch.AddRange(t.go.components);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            foreach (var c in batch)
            {
                if (c is MonoBehaviour mb) StopAll(mb);
                if (c is Behaviour b && b.enabledLive && !b.destroyed) DoDisable(b);
            }
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.go == null) return;
            if (b.enabledSelf)
            {
                if (b.go.activeInHierarchy) Wake(b);
            }
            else if (b.enabledLive) DoDisable(b);
        }

        internal static void SendParentChanged(GameObject g)
        {
            // Only the scripts on g itself get the message here. Unity sends
            // OnTransformParentChanged when a direct or an indirect parent changes, so the scripts
            // on each descendant receive it too.
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, MessagesOf(mb.GetType()).OnTransformParentChanged);
        }

        private static void StopAll(MonoBehaviour mb)
        {
            if (mb.coroutines.Count > 0) foreach (var co in mb.coroutines.ToArray()) Coroutines.Stop(co);
        }

        // ---- loop phases --------------------------------------------------------------------------------------
        internal static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToArray();
                startQueue.Clear();
                Array.Sort(batch, Compare);
                foreach (var mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.destroyed) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    var start = MessagesOf(mb.GetType()).Start;
                    if (start == null) continue;
                    var result = Call(mb, start);
                    if (result is IEnumerator routine && !mb.destroyed && mb.isActiveAndEnabled) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void RunUpdate() => CallAll(m => m.Update);
        internal static void RunLateUpdate() => CallAll(m => m.LateUpdate);
        internal static void RunFixedUpdate() => CallAll(m => m.FixedUpdate);

        private static void CallAll(Func<Messages, MethodInfo> pick)
        {
            var snapshot = enabledBehaviours.ToArray();
            foreach (var mb in snapshot)
            {
                if (!mb.enabledLive || mb.destroyed || !mb.started) continue;
                var m = pick(MessagesOf(mb.GetType()));
                if (m != null) Call(mb, m);
            }
        }

        internal static void Broadcast(Func<Messages, MethodInfo> pick, params object[] args)
        {
            foreach (var o in Snapshot())
            {
                if (o is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    var m = pick(MessagesOf(mb.GetType()));
                    if (m != null) Call(mb, m, args);
                }
            }
        }

        // ---- Invoke -------------------------------------------------------------------------------------------
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (mb.invokes == null) mb.invokes = new List<InvokeTimer>();
            mb.invokes.Add(new InvokeTimer { method = method, due = Time.timeAsDouble + Math.Max(0f, time), repeat = repeat });
            if (!invokers.Contains(mb)) invokers.Add(mb);
        }

        internal static void RunInvokes()
        {
            foreach (var mb in invokers.ToArray())
            {
                if (mb.destroyed || mb.invokes == null || mb.invokes.Count == 0) { invokers.Remove(mb); continue; }
                foreach (var timer in mb.invokes.ToArray())
                {
                    if (Time.timeAsDouble < timer.due || !mb.invokes.Contains(timer)) continue;
                    if (timer.repeat > 0f) timer.due += timer.repeat; else mb.invokes.Remove(timer);
                    var m = mb.GetType().GetMethod(timer.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    // A method that is not found is skipped silently here. Unity logs an error
                    // that the invoked method couldn't be called.
                    if (m != null) Call(mb, m);
                }
            }
        }

        // ---- destruction --------------------------------------------------------------------------------------
        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f) { timedDestroys.Add((obj, Time.timeAsDouble + t)); return; }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].due <= Time.timeAsDouble + 1e-9)
                {
                    var o = timedDestroys[i].obj;
                    timedDestroys.RemoveAt(i);
                    if (Object.IsAlive(o)) QueueDestroy(o, 0f);
                }
            }
            int guard = 0;
            while (destroyQueue.Count > 0 && guard++ < 100)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) { o.destroyQueued = false; DestroyNow(o); }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null || o.destroyed) return;
            switch (o)
            {
                case GameObject g: DestroyGameObject(g); break;
                case Transform t: DestroyGameObject(t.go); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    if (so.enabledLive) { so.enabledLive = false; Call(so, MessagesOf(so.GetType()).OnDisable); }
                    Call(so, MessagesOf(so.GetType()).OnDestroy);
                    o.destroyed = true;
                    Unregister(o);
                    break;
                default:
                    o.destroyed = true;
                    Unregister(o);
                    break;
            }
        }

        private static void DestroyGameObject(GameObject g)
        {
            if (g.destroyed) return;
            var all = new List<GameObject>();
            var stack = new Stack<Transform>();
            stack.Push(g.transformRef);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                all.Add(t.go);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            var comps = new List<Component>();
            foreach (var x in all) comps.AddRange(x.components);
            foreach (var c in comps)
            {
                if (c is MonoBehaviour mb) StopAll(mb);
                if (c is Behaviour b && b.enabledLive && !b.destroyed) DoDisable(b);
            }
            foreach (var c in comps)
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, MessagesOf(mb.GetType()).OnDestroy);
            foreach (var c in comps)
            {
                if (c.destroyed) continue;
                try { c.OnEngineDestroyed(); } catch (Exception e) { Debug.LogException(e, c); }
            }
            var parent = g.transformRef.parentRef;
            if (parent != null) parent.children.Remove(g.transformRef);
            g.transformRef.parentRef = null;
            foreach (var c in comps)
            {
                if (c.destroyed) continue;
                c.destroyed = true;
                if (c is MonoBehaviour mb) { mb.CancelDestroyToken(); mb.invokes?.Clear(); }
                Unregister(c);
            }
            foreach (var x in all)
            {
                x.destroyed = true;
                Unregister(x);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.enabledLive) DoDisable(b);
            if (c is MonoBehaviour mb)
            {
                StopAll(mb);
                if (mb.awoken) Call(mb, MessagesOf(mb.GetType()).OnDestroy);
                mb.CancelDestroyToken();
                mb.invokes?.Clear();
            }
            try { c.OnEngineDestroyed(); } catch (Exception e) { Debug.LogException(e, c); }
            c.go?.components.Remove(c);
            c.destroyed = true;
            Unregister(c);
        }

        // ---- reset --------------------------------------------------------------------------------------------
        internal static void ResetAll()
        {
            foreach (var o in Snapshot())
            {
                if (o.destroyed) continue;
                if (o is GameObject g && g.transformRef.parentRef == null) { try { DestroyGameObject(g); } catch (Exception e) { Debug.LogException(e); } }
            }
            foreach (var o in Snapshot())
            {
                if (o.destroyed) continue;
                try { DestroyNow(o); } catch (Exception e) { Debug.LogException(e); }
            }
            lock (gate) { live = new List<Object>(); deadCount = 0; }
            enabledBehaviours.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            invokers.Clear();
            nextSequence = 0;
        }
    }
}
