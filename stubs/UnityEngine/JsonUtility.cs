// Stand-in for the game engine's (UnityEngine) JsonUtility: writes and reads the serialized
// fields (public or [SerializeField]) of [Serializable] classes, lists and arrays; engine object
// references are written as {"instanceID":N} and resolved on read to the live object with that id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = Serialization.New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            using (doc) ReadObject(doc.RootElement, objectToOverwrite);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var el = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null && depth < 10) foreach (var item in (IEnumerable)v) WriteValue(w, item, el, depth + 1);
                w.WriteEndArray();
            }
            else if (v == null || depth > 10) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, v, depth);
        }

        static void ReadObject(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Serialization.Fields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(obj, ReadValue(p, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement e, Type type, object current)
        {
            if (typeof(Object).IsAssignableFrom(type))
                return e.ValueKind == JsonValueKind.Object && e.TryGetProperty("instanceID", out var id) ? Object.FindByInstanceID(id.GetInt32()) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : current;
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum) return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, e.GetInt64()) : current;
            if (type.IsPrimitive) return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture) : current;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (e.ValueKind != JsonValueKind.Array) return current;
                var el = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(el));
                foreach (var item in e.EnumerateArray()) list.Add(ReadValue(item, el, DefaultOf(el)));
                if (!type.IsArray) return list;
                var arr = Array.CreateInstance(el, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            var obj = current ?? DefaultOf(type);
            if (obj == null) return null;
            if (type.IsValueType)
            {
                var boxed = obj;
                ReadObjectOrStruct(e, boxed);
                return boxed;
            }
            ReadObject(e, obj);
            return obj;
        }

        /// <summary>
        /// Struct fields are read here through public instance fields only, so a private
        /// [SerializeField] field of a struct keeps its current value even though WriteObject wrote
        /// it; the engine reads those fields as well.
        /// </summary>
        static void ReadObjectOrStruct(JsonElement e, object boxed)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in boxed.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(boxed, ReadValue(p, f.FieldType, f.GetValue(boxed)));
        }

        static object DefaultOf(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            var v = Serialization.New(t);
            Serialization.ApplyDefaults(v);
            return v;
        }
    }
}
