// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent lists of runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> calls;

        private List<Delegate> listeners => calls ??= new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) listeners.Add(call); }

        protected void Remove(Delegate call)
        {
            int index = listeners.LastIndexOf(call);
            // This stub removes only the last matching entry, while Unity removes every runtime
            // listener with the same target and method.
            if (index >= 0) listeners.RemoveAt(index);
        }

        protected Delegate[] Snapshot() => listeners.ToArray();

        public void RemoveAllListeners() => listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var call in Snapshot()) ((UnityAction)call)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var call in Snapshot()) ((UnityAction<T0>)call)(arg0); }
    }
}
