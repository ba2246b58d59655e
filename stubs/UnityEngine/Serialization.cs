// Stand-in for the game engine's (UnityEngine) serializer rules, shared by component creation,
// Instantiate and JsonUtility: which fields are serialized, their defaults, and deep copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Public or [SerializeField] instance fields, base classes first.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine" && t.Assembly == typeof(Object).Assembly && t != type) break;
                var own = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => (x.IsPublic || x.IsDefined(typeof(SerializeField), true)) && !x.IsNotSerialized && !x.IsInitOnly && IsSerializable(x.FieldType));
                list.InsertRange(0, own);
            }
            return cache[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>A new instance; a class with no parameterless constructor is made without one, as the engine does.</summary>
        internal static object New(Type t)
            => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && t.IsDefined(typeof(SerializableAttribute), false);

        /// <summary>Null strings, lists, arrays and [Serializable] class fields get what the serializer gives them.</summary>
        internal static void ApplyDefaults(object obj, int depth = 0)
        {
            // Filling stops at a nesting depth of eight here, while Unity's serializer goes down
            // to ten.
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) { if (IsPlainClass(f.FieldType)) ApplyDefaults(f.GetValue(obj), depth + 1); continue; }
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (IsPlainClass(t))
                {
                    var v = New(t);
                    ApplyDefaults(v, depth + 1);
                    f.SetValue(obj, v);
                }
            }
        }

        /// <summary>Copies the serialized fields of src into dst; references to objects in map point at their copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (v is string || v.GetType().IsValueType) return v;
            if (depth > 10) return v;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), null, map, depth + 1), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) copy.Add(CopyValue(item, null, map, depth + 1));
                return copy;
            }
            if (IsPlainClass(v.GetType()))
            {
                // The copy takes the value's runtime type here, so a derived instance stays
                // derived; Unity serializes a plain field by its declared type, which drops the
                // derived part.
                var copy = New(v.GetType());
                foreach (var f in Fields(v.GetType())) f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
