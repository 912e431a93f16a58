// Stand-in for Unity's Component, Behaviour and MonoBehaviour: component lookup, enabled state, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        internal override string GetName() => go != null ? go.GetNameRaw() : objectName;
        internal override void SetName(string value) { if (go != null) go.name = value; else objectName = value ?? string.Empty; }

        // Engine hooks for stand-in components (physics, rendering, UI, netcode) that keep registries.
        internal virtual void OnEngineAttached() { }
        internal virtual void OnEngineDestroyed() { }
        // Called after Instantiate copied the fields of `original` into this clone.
        internal virtual void OnEngineCloned(Component original) { }
        internal sealed override void OnEngineCloned(Object original) { OnEngineCloned((Component)original); }

        public T GetComponent<T>() => go.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => go.GetComponentsInChildren(includeInactive, result);
        public T[] GetComponentsInParent<T>(bool includeInactive) => go.GetComponentsInParent<T>(includeInactive);
        public bool CompareTag(string tag) => go.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        internal bool awoken;
        internal bool enabledLive;   // OnEnable ran, OnDisable not yet

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                Engine.OnBehaviourEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => !destroyed && enabledSelf && go != null && go.activeInHierarchy;

        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool startQueued;
        internal long sequence;
        internal int executionOrder;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal List<Engine.InvokeTimer> invokes;

        private System.Threading.CancellationTokenSource destroyCts;

        internal void CancelDestroyToken() { destroyCts?.Cancel(); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.GetNameRaw() : "?") + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        /// <summary>
        /// Only a Coroutine handle is accepted here. Unity's MonoBehaviour also has StopCoroutine
        /// overloads that take an IEnumerator or a method-name string.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) Coroutines.Stop(c);
        }

        /// <summary>
        /// This stub offers only Invoke, while Unity's MonoBehaviour also has InvokeRepeating,
        /// CancelInvoke and IsInvoking. The -1 repeat passed here makes the timer fire once and
        /// then be removed.
        /// </summary>
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
    }
}
