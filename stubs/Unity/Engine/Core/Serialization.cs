// Stand-in for Unity's serialization rules and Instantiate: which fields are serialized, and cloning with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        internal static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> cloneCache = new Dictionary<Type, FieldInfo[]>();
        internal const int MaxDepth = 10;

        internal static bool IsCoreType(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsPlain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;

        internal static bool IsEngineStruct(Type t) => t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly == EngineAssembly;

        internal static bool IsSerializableClassOrStruct(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsAbstract || t.IsInterface || t.IsArray) return false;
            if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            if (t.ContainsGenericParameters) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || IsEngineStruct(t);
        }

        internal static bool IsSerializableElement(Type t) =>
            IsPlain(t) || typeof(Object).IsAssignableFrom(t) || IsSerializableClassOrStruct(t);

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        private static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (f.IsDefined(typeof(SerializeReference), false)) return !f.FieldType.IsValueType;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        private static List<Type> Chain(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && !IsCoreType(t); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            return chain;
        }

        // Unity's serialized fields in declaration order, base class first.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (serializedCache)
            {
                if (serializedCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                foreach (var t in Chain(type))
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerializedField(f)) list.Add(f);
                cached = list.ToArray();
                serializedCache[type] = cached;
                return cached;
            }
        }

        // The fields Instantiate copies: all state of stand-in types, the serialized fields of game types.
        internal static FieldInfo[] CloneFields(Type type)
        {
            lock (cloneCache)
            {
                if (cloneCache.TryGetValue(type, out var cached)) return cached;
                var list = new List<FieldInfo>();
                foreach (var t in Chain(type))
                {
                    bool engine = t.Assembly == EngineAssembly;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (engine)
                        {
                            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                            list.Add(f);
                        }
                        else if (IsSerializedField(f)) list.Add(f);
                    }
                }
                cached = list.ToArray();
                cloneCache[type] = cached;
                return cached;
            }
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }

    internal static class Cloner
    {
        private sealed class Map
        {
            internal readonly Dictionary<Object, Object> objects = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            internal readonly List<(Component src, Component dst)> components = new List<(Component, Component)>();
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcRoot = original as GameObject ?? ((Component)original).go;
                var map = new Map();
                var root = CloneGameObject(srcRoot, true, map);
                root.objectName = srcRoot.GetNameRaw() + "(Clone)";
                foreach (var (src, dst) in map.components) CopyComponent(src, dst, map);
                var st = srcRoot.transformRef;
                var rt = root.transformRef;
                if (parent != null)
                {
                    if (position.HasValue)
                    {
                        rt.SetParent(parent, false);
                        rt.SetPositionAndRotation(position.Value, rotation ?? Quaternion.identity);
                    }
                    else if (worldPositionStays)
                    {
                        var p = st.position; var r = st.rotation;
                        rt.SetParent(parent, false);
                        rt.SetPositionAndRotation(p, r);
                    }
                    else rt.SetParent(parent, false);
                }
                else
                {
                    root.SetSceneRecursive(SceneManagement.SceneManager.ActiveSceneDataOrNull);
                    if (position.HasValue) { rt.localPositionValue = position.Value; rt.localRotationValue = rotation ?? Quaternion.identity; }
                    else { rt.localPositionValue = st.position; rt.localRotationValue = st.rotation; }
                }
                root.constructing = false;
                foreach (var (src, dst) in map.components) SafeCloned(dst, src);
                if (root.activeInHierarchy) Engine.Activate(root);
                return map.objects[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateUninitialized(so.GetType());
                CopyFields(so, copy, SerializationRules.CloneFields(so.GetType()), null, 0);
                copy.objectName = so.objectName + "(Clone)";
                SafeCloned(copy, so);
                ScriptableObject.Awaken(copy);
                return copy;
            }
            // Objects that are not GameObjects, components or ScriptableObjects get a shallow copy
            // here with only array and list fields replaced by copies, so their other reference
            // fields stay shared with the original; Unity duplicates the object's full serialized
            // data instead.
            var clone = original.ShallowCopyWithNewIdentity();
            foreach (var f in SerializationRules.CloneFields(original.GetType()))
            {
                var t = f.FieldType;
                if (t.IsArray || SerializationRules.IsList(t)) f.SetValue(clone, CopyValue(f.GetValue(original), t, null, 0, false, out _));
            }
            clone.objectName = original.objectName + "(Clone)";
            SafeCloned(clone, original);
            return clone;
        }

        private static void SafeCloned(Object clone, Object original)
        {
            try { clone.OnEngineCloned(original); } catch (Exception e) { Debug.LogException(e, clone); }
        }

        private static GameObject CloneGameObject(GameObject src, bool isRoot, Map map)
        {
            var g = new GameObject(src.GetNameRaw(), isRoot);
            g.activeSelfFlag = src.activeSelfFlag;
            g.layer = src.layer;
            g.tag = src.tag;
            g.isStatic = src.isStatic;
            g.hideFlags = src.hideFlags;
            map.objects[src] = g;
            foreach (var c in src.components.ToArray())
            {
                if (c.destroyed) continue;
                Component dst;
                if (c is Transform t)
                {
                    if (t.GetType() != typeof(Transform)) g.CreateComponent(t.GetType());
                    var nt = g.transformRef;
                    nt.localPositionValue = t.localPositionValue;
                    nt.localRotationValue = t.localRotationValue;
                    nt.localScaleValue = t.localScaleValue;
                    dst = nt;
                }
                else
                {
                    dst = g.CreateComponent(c.GetType());
                    if (c is Behaviour b) ((Behaviour)dst).enabledSelf = b.enabledSelf;
                }
                map.objects[c] = dst;
                map.components.Add((c, dst));
            }
            foreach (var child in src.transformRef.children.ToArray())
            {
                if (child.destroyed) continue;
                var cg = CloneGameObject(child.go, false, map);
                cg.transformRef.parentRef = g.transformRef;
                g.transformRef.children.Add(cg.transformRef);
            }
            return g;
        }

        private static void CopyComponent(Component src, Component dst, Map map)
        {
            CopyFields(src, dst, SerializationRules.CloneFields(src.GetType()), map, 0);
        }

        private static void CopyFields(object src, object dst, FieldInfo[] fields, Map map, int depth)
        {
            foreach (var f in fields)
            {
                bool engine = f.DeclaringType.Assembly == SerializationRules.EngineAssembly;
                var value = CopyValue(f.GetValue(src), f.FieldType, map, depth, !engine, out bool skip);
                if (!skip) f.SetValue(dst, value);
            }
        }

        // Copies one field value: Unity objects remapped into the clone, serializable data deep-copied.
        private static object CopyValue(object value, Type type, Map map, int depth, bool unityRules, out bool skip)
        {
            skip = false;
            if (value == null)
            {
                if (!unityRules) return null;
                if (type == typeof(string)) return string.Empty;
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (SerializationRules.IsList(type)) return Activator.CreateInstance(type);
                // A null game field of a [Serializable] class type is filled with a new instance
                // even when the field carries [SerializeReference], which Unity leaves null.
                if (SerializationRules.IsSerializableClassOrStruct(type) && depth < SerializationRules.MaxDepth)
                {
                    var fresh = SerializationRules.NewInstance(type);
                    return fresh;
                }
                return null;
            }
            if (value is Object o)
            {
                if (map != null && map.objects.TryGetValue(o, out var mapped)) return mapped;
                return o;
            }
            var vt = value.GetType();
            if (SerializationRules.IsPlain(vt)) return value;
            if (vt.IsArray)
            {
                var arr = (Array)value;
                var et = vt.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { var item = arr.GetValue(i); var v = CopyValue(item, et, map, depth + 1, unityRules, out bool s); copy.SetValue(s ? item : v, i); }
                return copy;
            }
            if (SerializationRules.IsList(vt))
            {
                var list = (IList)value;
                var et = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (var item in list) { var v = CopyValue(item, et, map, depth + 1, unityRules, out bool s); copy.Add(s ? item : v); }
                return copy;
            }
            if (SerializationRules.IsEngineStruct(vt)) return value;
            if (SerializationRules.IsSerializableClassOrStruct(vt))
            {
                if (depth >= SerializationRules.MaxDepth) { skip = !unityRules; return unityRules ? null : value; }
                // Every reference to a serializable class gets its own copy, [SerializeReference]
                // fields included, so two such fields that point at one object end up with two
                // separate copies; Unity keeps them sharing one instance within the host object.
                var copy = SerializationRules.NewInstance(vt);
                CopyFields(value, copy, SerializationRules.SerializedFields(vt), map, depth + 1);
                return copy;
            }
            if (vt.IsValueType) return value;
            skip = true;
            return null;
        }
    }
}
