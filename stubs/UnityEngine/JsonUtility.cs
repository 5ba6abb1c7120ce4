// Stand-in for UnityEngine.JsonUtility: Unity's field rules (public or [SerializeField], nested [Serializable] types,
// arrays, List<T>, enums as numbers, UnityEngine.Object fields skipped) on top of System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(w, obj, obj.GetType(), 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            // Any type is read at the top level here, arrays and primitives included; Unity
            // requires the JSON to represent an object type and throws an ArgumentException
            // otherwise.
            using (var d = Parse(json)) return (T)Read(d.RootElement, typeof(T), null, null);
        }

        internal static JsonDocument Parse(string json) =>
            JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Serialized fields of t, base classes first.
        internal static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(Object) && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
            {
                var own = new List<FieldInfo>();
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)) own.Add(f);
                l.InsertRange(0, own);
            }
            return fieldCache[t] = l.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (IsList(t, out var e)) return !IsList(e, out _) && Serializable(e);
            return !t.IsGenericType && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false));
        }

        static bool IsList(Type t, out Type element)
        {
            element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            return element != null;
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (IsList(t, out var e))
            {
                w.WriteStartArray();
                if (v != null) foreach (var x in (IList)v) Write(w, x, e, depth + 1);
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                if (depth <= 10)
                {
                    v = v ?? Activator.CreateInstance(t, true);
                    foreach (var f in Fields(t))
                    {
                        // The field is left out here; Unity writes such a reference as an object
                        // holding its instance ID.
                        if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                        w.WritePropertyName(f.Name);
                        Write(w, f.GetValue(v), f.FieldType, depth + 1);
                    }
                }
                w.WriteEndObject();
            }
        }

        // Reads e as type t over the current value cur (only present members change); UnityEngine.Object values
        // go to objects (the prefab loader) or are skipped when it is null.
        internal static object Read(JsonElement e, Type t, object cur, Func<JsonElement, Type, Object> objects)
        {
            if (typeof(Object).IsAssignableFrom(t)) return objects == null ? cur : objects(e, t);
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? cur ?? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(float)) return e.GetSingle();
            if (t == typeof(double)) return e.GetDouble();
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDecimal(), t, CultureInfo.InvariantCulture);
            if (IsList(t, out var et))
            {
                var items = new List<object>();
                foreach (var x in e.EnumerateArray()) items.Add(Read(x, et, null, objects));
                IList l = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Count; i++)
                    if (t.IsArray) l[i] = items[i]; else l.Add(items[i]);
                return l;
            }
            object o = cur ?? Activator.CreateInstance(t, true);
            var fields = Fields(t);
            foreach (var p in e.EnumerateObject())
            {
                var f = Array.Find(fields, x => x.Name == p.Name);
                if (f != null) f.SetValue(o, Read(p.Value, f.FieldType, f.GetValue(o), objects));
            }
            return o;
        }
    }
}
