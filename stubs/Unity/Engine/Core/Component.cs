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
        public string tag { get => go.tag; set => go.tag = value; }

        internal override string GetName() => go != null ? go.GetNameRaw() : objectName;
        internal override void SetName(string value) { if (go != null) go.name = value; else objectName = value ?? string.Empty; }

        // Engine hooks for stand-in components (physics, rendering, UI, netcode) that keep registries.
        internal virtual void OnEngineAttached() { }
        internal virtual void OnEngineDestroyed() { }
        // Called after Instantiate copied the fields of `original` into this clone.
        internal virtual void OnEngineCloned(Component original) { }
        internal sealed override void OnEngineCloned(Object original) { OnEngineCloned((Component)original); }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => go.TryGetComponent(type, out component);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => go.GetComponentInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
        public Component GetComponentInParent(Type type, bool includeInactive) => go.GetComponentInParent(type, includeInactive);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public void GetComponents(Type type, List<Component> results) => go.GetComponents(type, results);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => go.GetComponentsInChildren(includeInactive, result);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInParent<T>() => go.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => go.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => go.GetComponentsInParent(includeInactive, results);
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) => go.GetComponentsInParent(type, includeInactive);
        public int GetComponentIndex() => go.IndexOfComponent(this);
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

        public bool useGUILayout { get; set; } = true;
        public bool didStart => started;
        public bool didAwake => awoken;

        private System.Threading.CancellationTokenSource destroyCts;
        public System.Threading.CancellationToken destroyCancellationToken
        {
            get
            {
                if (destroyCts == null) { destroyCts = new System.Threading.CancellationTokenSource(); if (destroyed) destroyCts.Cancel(); }
                return destroyCts.Token;
            }
        }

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

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (method == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(routine);
            if (c != null) c.methodName = methodName;
            return c;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in coroutines.ToArray()) if (c.root == routine) Coroutines.Stop(c);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in coroutines.ToArray()) if (c.methodName == methodName) Coroutines.Stop(c);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) Coroutines.Stop(c);
        }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { invokes?.Clear(); }
        public void CancelInvoke(string methodName) { invokes?.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking() => invokes != null && invokes.Count > 0;
        public bool IsInvoking(string methodName) => invokes != null && invokes.Exists(i => i.method == methodName);

        public static void print(object message) { Debug.Log(message); }
    }
}
