// Stand-in for Unity's GameObject: components, active state, layer, tag and scene membership.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal bool constructing;
        internal bool isAsset;   // a prefab the host built: never awake, never found, never in a scene
        internal SceneData sceneData;
        private int layerValue;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            objectName = name ?? string.Empty;
            transformRef = new Transform();
            AttachComponent(transformRef);
            sceneData = SceneManager.ActiveSceneDataOrNull;
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool constructing)
        {
            objectName = name ?? string.Empty;
            this.constructing = constructing;
            transformRef = new Transform();
            AttachComponent(transformRef);
            sceneData = SceneManager.ActiveSceneDataOrNull;
        }

        internal string GetNameRaw() => objectName;

        public Transform transform => transformRef;
        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = transformRef; t != null; t = t.parentRef)
                {
                    var g = t.go;
                    if (!g.activeSelfFlag || g.constructing || g.isAsset) return false;
                }
                return true;
            }
        }

        public int layer
        {
            get => layerValue;
            set
            {
                if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; }
                layerValue = value;
            }
        }

        public string tag
        {
            get => tagValue;
            // In this stub any non-empty string becomes the tag without being checked against a
            // list of defined tags, unlike Unity, which throws when the tag is not defined; a null
            // or empty value falls back to "Untagged" here.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get
            {
                var root = transformRef.root.go;
                return new Scene(root.sceneData);
            }
        }

        /// <summary>
        /// In this stub this is a plain string comparison, so a tag that is not defined just gives
        /// false, whereas Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) => tagValue == tag;

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal void SetSceneRecursive(SceneData data)
        {
            sceneData = data;
            foreach (var child in transformRef.children) child.go.SetSceneRecursive(data);
        }

        // ---- components ---------------------------------------------------------------------------------------
        internal void AttachComponent(Component c)
        {
            c.go = this;
            components.Add(c);
            c.OnEngineAttached();
        }

        public int GetComponentCount() => components.Count;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (destroyed) throw new MissingReferenceException("The GameObject has been destroyed but you are still trying to access it.");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
                return null;
            }
            if (componentType == typeof(Transform)) return null;
            if (Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true))
            {
                foreach (var existing in components)
                    if (!existing.destroyed && SameDisallowRoot(existing.GetType(), componentType))
                    {
                        Debug.LogWarning("The component " + componentType.Name + " can't be added because " + objectName + " already contains the same component.");
                        return null;
                    }
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed == null || needed.IsAbstract || needed.IsInterface) continue;
                    if (GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var c = CreateComponent(componentType);
            if (activeInHierarchy) Engine.ActivateComponent(c);
            return c;
        }

        private static bool SameDisallowRoot(Type existing, Type added)
        {
            return existing == added || existing.IsSubclassOf(added) || added.IsSubclassOf(existing);
        }

        // Creates and attaches a component without running its messages.
        internal Component CreateComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            if (c is Transform newTransform)
            {
                var old = transformRef;
                newTransform.TakeOver(old);
                int idx = components.IndexOf(old);
                newTransform.go = this;
                components[idx] = newTransform;
                transformRef = newTransform;
                old.destroyed = true;
                Engine.Unregister(old);
                newTransform.OnEngineAttached();
                return newTransform;
            }
            AttachComponent(c);
            if (c is MonoBehaviour mb) Engine.InitBehaviour(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components) if (c is T t && !c.destroyed) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Walk(this, includeInactive))
            {
                var t = g.GetComponent<T>();
                if (t != null) return t;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var g in Walk(this, includeInactive))
                foreach (var c in g.components) if (c is T t && !c.destroyed) results.Add(t);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInParent(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            for (Transform t = transformRef; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                foreach (var c in t.go.components) if (c is T x && !c.destroyed) results.Add(x);
            }
        }

        // Depth-first over this object and its descendants; inactive branches skipped unless includeInactive.
        internal static IEnumerable<GameObject> Walk(GameObject root, bool includeInactive)
        {
            if (root == null || root.destroyed) yield break;
            if (!includeInactive && !root.activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(root.transformRef);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.destroyed) continue;
                if (!includeInactive && !t.go.activeSelfFlag) continue;
                yield return t.go;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        // ---- statics ------------------------------------------------------------------------------------------
        public static GameObject CreatePrimitive(PrimitiveType type) => PrimitiveFactory.Create(type);

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            foreach (var g in Engine.LiveGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (path.Contains("/"))
                {
                    if (g.transformRef.parentRef != null) continue;
                    int slash = path.IndexOf('/');
                    if (g.objectName != path.Substring(0, slash)) continue;
                    var found = g.transformRef.Find(path.Substring(slash + 1));
                    if (found != null && found.go.activeInHierarchy) return found.go;
                }
                else if (g.objectName == path) return g;
            }
            return null;
        }
    }
}
