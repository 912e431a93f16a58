// Stand-in for Unity's UnityEngine.Object: identity, name, destroyed-state equality, Instantiate, Destroy and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None = 0, InstanceID = 1 }

    public enum FindObjectsInactive { Exclude = 0, Include = 1 }

    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public struct EntityId : IEquatable<EntityId>, IComparable<EntityId>
    {
        private readonly ulong raw;

        internal EntityId(ulong raw) { this.raw = raw; }

        public ulong GetRawData() => raw;
        public bool Equals(EntityId other) => raw == other.raw;
        public override bool Equals(object obj) => obj is EntityId other && Equals(other);
        public override int GetHashCode() => raw.GetHashCode();
        public int CompareTo(EntityId other) => raw.CompareTo(other.raw);
        public override string ToString() => raw.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public static bool operator <(EntityId a, EntityId b) => a.raw < b.raw;
        public static bool operator >(EntityId a, EntityId b) => a.raw > b.raw;
    }

    public class Object
    {
        private static int nextInstanceId;
        internal int instanceId;
        internal string objectName = string.Empty;
        internal bool destroyed;
        internal bool destroyQueued;

        public HideFlags hideFlags { get; set; }

        public Object()
        {
            instanceId = ++nextInstanceId;
            Engine.Register(this);
        }

        internal void AssignNewId() { instanceId = ++nextInstanceId; }

        // Instantiate of a non-GameObject object starts from a field-by-field copy with a new identity.
        internal Object ShallowCopyWithNewIdentity()
        {
            var copy = (Object)MemberwiseClone();
            copy.instanceId = ++nextInstanceId;
            copy.destroyed = false;
            copy.destroyQueued = false;
            Engine.Register(copy);
            return copy;
        }

        // Called after Instantiate copied the fields of `original` into this clone. Stand-in types
        // (physics, rendering, UI, netcode) override it to fix up state of their own. Instantiate copies,
        // for fields declared in the stand-in assembly, every instance field that is not readonly,
        // [NonSerialized] or a delegate; for game fields only Unity's serialized ones.
        internal virtual void OnEngineCloned(Object original) { }

        public string name
        {
            get { ThrowIfDestroyedForName(); return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) { objectName = value ?? string.Empty; }

        private void ThrowIfDestroyedForName()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public int GetInstanceID() => instanceId;
        public EntityId GetEntityId() => new EntityId((ulong)instanceId);

        public override int GetHashCode() => instanceId;
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            if (other == null) return destroyed;
            return false;
        }

        public override string ToString() => destroyed ? "null" : GetName() + " (" + GetType().FullName + ")";

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull && bNull) return true;
            if (aNull || bNull) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        // ---- Destroy -------------------------------------------------------------------------------------------
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            Engine.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so assets are destroyed at
        /// once like any other object. Unity instead refuses to destroy an asset unless this
        /// argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (!IsAlive(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.SetSceneRecursive(SceneManagement.SceneManager.DontDestroyOnLoadScene);
        }

        // ---- Instantiate --------------------------------------------------------------------------------------
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);

        // ---- Find ---------------------------------------------------------------------------------------------
        public static T[] FindObjectsByType<T>() where T : Object => Engine.Find<T>(false, false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Engine.Find<T>(false, sortMode == FindObjectsSortMode.InstanceID).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => Engine.Find<T>(findObjectsInactive == FindObjectsInactive.Include, false).ToArray();
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object => Engine.Find<T>(findObjectsInactive == FindObjectsInactive.Include, sortMode == FindObjectsSortMode.InstanceID).ToArray();

        public static T FindAnyObjectByType<T>() where T : Object => Engine.FindFirst<T>(false);
        public static T FindAnyObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => Engine.FindFirst<T>(findObjectsInactive == FindObjectsInactive.Include);
        public static T FindFirstObjectByType<T>() where T : Object => Engine.FindFirst<T>(false);
        public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object => Engine.FindFirst<T>(findObjectsInactive == FindObjectsInactive.Include);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
