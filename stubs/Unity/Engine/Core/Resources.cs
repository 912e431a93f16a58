// Stand-in for Unity's Resources and TextAsset: assets read from the "Resources" folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;
        private string textCache;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            textCache = text ?? string.Empty;
            data = Encoding.UTF8.GetBytes(textCache);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes ?? Array.Empty<byte>();
        }

        public string text
        {
            get
            {
                if (textCache == null)
                {
                    int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                    textCache = Encoding.UTF8.GetString(data, skip, data.Length - skip);
                }
                return textCache;
            }
        }

        public byte[] bytes => (byte[])data.Clone();

        public override string ToString() => text;
    }

    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        // Host/test override of the Resources folder (default: "Resources" beside the program).
        public static string RootOverride { get; set; }

        internal static string Root => RootOverride ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ResetAll() { cache.Clear(); registered.Clear(); }

        // Assets the host built and registered under a Resources path (prefabs, which are not written as files).
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Register(string path, Object asset) => registered[path.Replace('\\', '/').Trim('/')] = asset;

        private static Object Registered(string path, Type type)
        {
            if (!registered.TryGetValue(path.Replace('\\', '/').Trim('/'), out var asset) || !asset) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            // A component type asked of a prefab is that component on its root, as in Unity.
            if (asset is GameObject root && typeof(Component).IsAssignableFrom(type)) return root.GetComponent(type);
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            var host = Registered(path, systemTypeInstance);
            if (host != null) return host;
            var files = Candidates(path);
            if (files.Count == 0) return null;
            foreach (var file in files)
            {
                var o = LoadFile(file, systemTypeInstance);
                if (o != null) return o;
            }
            return null;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);

        public static Object GetBuiltinResource(Type type, string path)
        {
            var key = ("builtin:" + path, type);
            if (cache.TryGetValue(key, out var o) && o) return o;
            // Any path gives a blank object of the asked type, cached per path and type. Unity
            // returns its real built-in asset with its data.
            o = Blank(type, Path.GetFileNameWithoutExtension(path));
            if (o != null) cache[key] = o;
            return o;
        }

        // ---- files --------------------------------------------------------------------------------------------
        private static List<string> Candidates(string path)
        {
            var result = new List<string>();
            path = path.Replace('\\', '/').Trim('/');
            int slash = path.LastIndexOf('/');
            var dir = ResolveDirectory(slash < 0 ? string.Empty : path.Substring(0, slash));
            if (dir == null) return result;
            string stem = slash < 0 ? path : path.Substring(slash + 1);
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) result.Add(f);
            }
            // An exact-case match first.
            result.Sort((a, b) => (Path.GetFileNameWithoutExtension(a) == stem ? 0 : 1).CompareTo(Path.GetFileNameWithoutExtension(b) == stem ? 0 : 1));
            return result;
        }

        private static string ResolveDirectory(string relative)
        {
            var current = Root;
            if (!Directory.Exists(current)) return null;
            foreach (var part in relative.Replace('\\', '/').Split('/'))
            {
                if (part.Length == 0) continue;
                var exact = Path.Combine(current, part);
                if (Directory.Exists(exact)) { current = exact; continue; }
                string found = null;
                foreach (var d in Directory.GetDirectories(current))
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { found = d; break; }
                if (found == null) return null;
                current = found;
            }
            return current;
        }

        private static bool IsText(string file)
        {
            var ext = Path.GetExtension(file);
            foreach (var t in TextExtensions) if (string.Equals(ext, t, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        private static Object LoadFile(string file, Type type)
        {
            var key = (Path.GetFullPath(file), type);
            if (cache.TryGetValue(key, out var cached) && cached) return cached;
            Object result = null;
            string name = Path.GetFileNameWithoutExtension(file);
            // Prefabs and components are never read from files here, so only assets the host
            // registered are found for these types. Unity loads them from prefab assets in a
            // Resources folder.
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                if (IsText(file)) result = new TextAsset(File.ReadAllBytes(file));
                else if (type == typeof(TextAsset)) return null;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // In this stub, a ScriptableObject is filled only from a .json file, through
                // JsonUtility. Unity reads such assets from the .asset files it serialised.
                if (type.IsAbstract || !string.Equals(Path.GetExtension(file), ".json", StringComparison.OrdinalIgnoreCase)) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.objectName = name;
                try { JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so); }
                catch (ArgumentException e) { Debug.LogError("Resources: " + file + " is not valid JSON for " + type.Name + ": " + e.Message); }
                result = so;
            }
            else if (typeof(TextAsset).IsAssignableFrom(type)) return null;
            else result = Blank(type, name);
            if (result == null) return null;
            result.objectName = name;
            cache[key] = result;
            return result;
        }

        // Art assets (textures, materials, fonts, clips, ...) are blank objects of the asked type.
        private static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || type.IsInterface || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            Object o;
            var ctor = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) o = (Object)ctor.Invoke(null);
            else
            {
                o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                o.instanceId = 0;
                Engine.Register(o);
                o.AssignNewId();
            }
            o.objectName = name ?? string.Empty;
            return o;
        }
    }
}
