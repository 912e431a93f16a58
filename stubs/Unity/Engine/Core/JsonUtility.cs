// Stand-in for Unity's JsonUtility: Unity's serialized fields as JSON, in Unity's layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            if (obj is Object uo && !Object.IsAlive(uo)) return string.Empty;
            var type = obj.GetType();
            if (SerializationRules.IsPlain(type) || type.IsArray || SerializationRules.IsList(type)) return "{}";
            var sb = new StringBuilder();
            WriteObject(sb, obj, type, prettyPrint, 0, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = Parse(json))
            {
                var instance = SerializationRules.NewInstance(type);
                instance = Populate(doc.RootElement, instance, type, 0);
                return instance;
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite.GetType().IsValueType) throw new ArgumentException("Cannot overwrite a value type.");
            using (var doc = Parse(json)) Populate(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        private static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            if (doc.RootElement.ValueKind != JsonValueKind.Object)
            {
                doc.Dispose();
                throw new ArgumentException("JSON must represent an object type.");
            }
            return doc;
        }

        // ---- fields -------------------------------------------------------------------------------------------
        private static readonly Dictionary<Type, FieldInfo[]> structFields = new Dictionary<Type, FieldInfo[]>();

        private static FieldInfo[] FieldsOf(Type type)
        {
            if (!SerializationRules.IsEngineStruct(type)) return SerializationRules.SerializedFields(type);
            lock (structFields)
            {
                if (!structFields.TryGetValue(type, out var f))
                {
                    f = Array.FindAll(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), x => !x.IsNotSerialized);
                    structFields[type] = f;
                }
                return f;
            }
        }

        private static string JsonName(Type owner, FieldInfo f)
        {
            if (owner.Name == "LayerMask" && owner.Assembly == SerializationRules.EngineAssembly) return "m_Bits";
            return f.Name;
        }

        // ---- writing ------------------------------------------------------------------------------------------
        private static void Indent(StringBuilder sb, bool pretty, int indent)
        {
            if (!pretty) return;
            sb.Append('\n');
            sb.Append(' ', indent * 4);
        }

        private static void WriteObject(StringBuilder sb, object obj, Type type, bool pretty, int indent, int depth)
        {
            sb.Append('{');
            bool first = true;
            if (type == typeof(Rect))
            {
                var r = (Rect)obj;
                WriteMember(sb, ref first, "x", r.x, typeof(float), pretty, indent, depth);
                WriteMember(sb, ref first, "y", r.y, typeof(float), pretty, indent, depth);
                WriteMember(sb, ref first, "width", r.width, typeof(float), pretty, indent, depth);
                WriteMember(sb, ref first, "height", r.height, typeof(float), pretty, indent, depth);
            }
            else
            {
                foreach (var f in FieldsOf(type))
                {
                    var ft = f.FieldType;
                    if (depth >= SerializationRules.MaxDepth && !SerializationRules.IsPlain(ft) && !typeof(Object).IsAssignableFrom(ft)) continue;
                    WriteMember(sb, ref first, JsonName(type, f), f.GetValue(obj), ft, pretty, indent, depth);
                }
            }
            if (!first) Indent(sb, pretty, indent);
            sb.Append('}');
        }

        private static void WriteMember(StringBuilder sb, ref bool first, string name, object value, Type type, bool pretty, int indent, int depth)
        {
            if (!first) sb.Append(',');
            first = false;
            Indent(sb, pretty, indent + 1);
            WriteString(sb, name);
            sb.Append(pretty ? ": " : ":");
            WriteValue(sb, value, type, pretty, indent + 1, depth);
        }

        private static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int indent, int depth)
        {
            if (type == typeof(string)) { WriteString(sb, (string)value ?? string.Empty); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var o = value as Object;
                sb.Append("{");
                if (pretty) { Indent(sb, true, indent + 1); sb.Append("\"instanceID\": "); }
                else sb.Append("\"instanceID\":");
                sb.Append(Object.IsAlive(o) ? o.instanceId.ToString(CultureInfo.InvariantCulture) : "0");
                if (pretty) Indent(sb, true, indent);
                sb.Append('}');
                return;
            }
            if (type.IsEnum)
            {
                var u = Enum.GetUnderlyingType(type);
                sb.Append(u == typeof(ulong) ? Convert.ToUInt64(value).ToString(CultureInfo.InvariantCulture) : Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (type.IsPrimitive) { WritePrimitive(sb, value); return; }
            if (type.IsArray || SerializationRules.IsList(type))
            {
                var et = SerializationRules.ElementType(type);
                sb.Append('[');
                bool any = false;
                if (value is IList list)
                {
                    foreach (var item in list)
                    {
                        if (any) sb.Append(',');
                        any = true;
                        Indent(sb, pretty, indent + 1);
                        WriteValue(sb, item, item != null && !et.IsValueType && SerializationRules.IsSerializableClassOrStruct(item.GetType()) ? item.GetType() : et, pretty, indent + 1, depth + 1);
                    }
                }
                if (any) Indent(sb, pretty, indent);
                sb.Append(']');
                return;
            }
            var actual = value?.GetType() ?? type;
            if (value == null)
            {
                if (depth + 1 >= SerializationRules.MaxDepth || !SerializationRules.IsSerializableClassOrStruct(type)) { sb.Append("{}"); return; }
                value = SerializationRules.NewInstance(type);
            }
            WriteObject(sb, value, actual, pretty, indent, depth + 1);
        }

        private static void WritePrimitive(StringBuilder sb, object value)
        {
            switch (value)
            {
                case bool b: sb.Append(b ? "true" : "false"); break;
                case float f: sb.Append(FormatFloat(f)); break;
                case double d: sb.Append(FormatDouble(d)); break;
                case char c: sb.Append(((int)c).ToString(CultureInfo.InvariantCulture)); break;
                default: sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
            }
        }

        internal static string FormatFloat(float f)
        {
            if (float.IsNaN(f)) return "NaN";
            if (float.IsPositiveInfinity(f)) return "Infinity";
            if (float.IsNegativeInfinity(f)) return "-Infinity";
            return WithPoint(f.ToString("R", CultureInfo.InvariantCulture));
        }

        internal static string FormatDouble(double d)
        {
            if (double.IsNaN(d)) return "NaN";
            if (double.IsPositiveInfinity(d)) return "Infinity";
            if (double.IsNegativeInfinity(d)) return "-Infinity";
            return WithPoint(d.ToString("R", CultureInfo.InvariantCulture));
        }

        // Unity prints whole floating values with ".0" (1.0, 0.0).
        private static string WithPoint(string s) => s.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0 ? s : s + ".0";

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ------------------------------------------------------------------------------------------
        private static object Populate(JsonElement e, object target, Type type, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object) return target;
            if (type == typeof(Rect))
            {
                var r = (Rect)target;
                foreach (var p in e.EnumerateObject())
                {
                    float v = (float)ReadValue(p.Value, typeof(float), null, depth + 1);
                    switch (p.Name) { case "x": r.x = v; break; case "y": r.y = v; break; case "width": r.width = v; break; case "height": r.height = v; break; }
                }
                return r;
            }
            var fields = FieldsOf(type);
            foreach (var p in e.EnumerateObject())
            {
                var f = Match(type, fields, p.Name);
                if (f == null) continue;
                var current = f.GetValue(target);
                f.SetValue(target, ReadValue(p.Value, f.FieldType, current, depth + 1));
            }
            return target;
        }

        private static FieldInfo Match(Type owner, FieldInfo[] fields, string name)
        {
            foreach (var f in fields) if (JsonName(owner, f) == name) return f;
            foreach (var f in fields)
                foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
                    if (a.oldName == name) return f;
            return null;
        }

        private static object ReadValue(JsonElement e, Type type, object existing, int depth)
        {
            if (type == typeof(string))
            {
                switch (e.ValueKind)
                {
                    case JsonValueKind.String: return e.GetString();
                    case JsonValueKind.Null: return existing;
                    default: return e.GetRawText();
                }
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (e.ValueKind != JsonValueKind.Object) return null;
                if (e.TryGetProperty("instanceID", out var id) && id.ValueKind == JsonValueKind.Number && id.TryGetInt32(out int n))
                {
                    var o = n == 0 ? null : Engine.FindById(n);
                    return o != null && type.IsInstanceOfType(o) ? o : null;
                }
                // Stand-in extension for data files: {"resource":"Path/In/Resources"} loads that asset.
                if (e.TryGetProperty("resource", out var path) && path.ValueKind == JsonValueKind.String)
                    return Resources.Load(path.GetString(), type);
                return null;
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.Number)
                    return e.TryGetInt64(out long l) ? Enum.ToObject(type, l) : Enum.ToObject(type, e.GetUInt64());
                if (e.ValueKind == JsonValueKind.String)
                {
                    var s = e.GetString();
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return Enum.ToObject(type, l);
                    try { return Enum.Parse(type, s, true); } catch (ArgumentException) { }
                }
                return existing ?? Activator.CreateInstance(type);
            }
            if (type.IsPrimitive) return ReadPrimitive(e, type, existing);
            if (type.IsArray || SerializationRules.IsList(type))
            {
                var et = SerializationRules.ElementType(type);
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, et, null, depth + 1));
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (SerializationRules.IsSerializableClassOrStruct(type))
            {
                if (e.ValueKind != JsonValueKind.Object) return existing;
                var target = existing ?? SerializationRules.NewInstance(type);
                return Populate(e, target, type, depth);
            }
            return existing;
        }

        private static object ReadPrimitive(JsonElement e, Type type, object existing)
        {
            try
            {
                if (type == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True) return true;
                    if (e.ValueKind == JsonValueKind.False) return false;
                    if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
                    if (e.ValueKind == JsonValueKind.String) return bool.Parse(e.GetString());
                    return existing ?? false;
                }
                string text;
                if (e.ValueKind == JsonValueKind.Number) text = e.GetRawText();
                else if (e.ValueKind == JsonValueKind.String) text = e.GetString();
                else return existing ?? Activator.CreateInstance(type);
                var inv = CultureInfo.InvariantCulture;
                if (type == typeof(float)) return float.Parse(text, NumberStyles.Float, inv);
                if (type == typeof(double)) return double.Parse(text, NumberStyles.Float, inv);
                if (type == typeof(char)) return (char)ushort.Parse(text, inv);
                if (type == typeof(ulong)) return ulong.TryParse(text, NumberStyles.Integer, inv, out var ul) ? ul : (ulong)double.Parse(text, inv);
                if (long.TryParse(text, NumberStyles.Integer, inv, out long l)) return Convert.ChangeType(l, type, inv);
                return Convert.ChangeType(Math.Truncate(double.Parse(text, NumberStyles.Float, inv)), type, inv);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                return existing ?? Activator.CreateInstance(type);
            }
        }
    }
}
