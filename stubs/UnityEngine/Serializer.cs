// Stand-in for Unity: what Unity's serializer does that src/ relies on. Serialized fields are never
// null, and Instantiate copies serialized data, pointing references into the original at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Serializer
    {
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
        }

        /// <summary> The fields Unity keeps for a type: serialized ones of scripts, all own fields of the engine's components. </summary>
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly) continue;
                    if (t.Assembly == engine ? !f.IsDefined(typeof(NonSerializedAttribute)) : IsSerialized(f)) list.Add(f);
                }
            }
            fieldCache[type] = list;
            return list;
        }

        public static void FillDefaults(object obj, int depth)
        {
            // Recursion stops past depth 6, where Unity's serializer stops at 10 levels.
            if (obj.GetType().Assembly == engine || depth > 6) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) f.SetValue(obj, "");
                    else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(ft));
                    else if (IsSerializableClass(ft)) f.SetValue(obj, NewSerializable(ft, depth + 1));
                }
                else if (value is Array array && IsSerializableClass(ft.GetElementType()))
                {
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(NewSerializable(ft.GetElementType(), depth + 1), i);
                }
            }
        }

        static object NewSerializable(Type t, int depth)
        {
            var ctor = t.GetConstructor(Type.EmptyTypes);
            var o = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            FillDefaults(o, depth);
            return o;
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map));
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var twin) ? twin : o;
                case string _: return value;
                case UnityEventBase e: return e.CopyFor(map);
                // Delegates are shared with the original, though Unity does not serialize them.
                case Delegate _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Copy(item, map));
                    return newList;
                case IDictionary dict:
                    var newDict = (IDictionary)Activator.CreateInstance(value.GetType());
                    // Dictionaries are copied with their entries. Unity does not serialize
                    // dictionaries, so its copy keeps what the new object's initializers make.
                    foreach (DictionaryEntry entry in dict) newDict[entry.Key] = Copy(entry.Value, map);
                    return newDict;
            }
            var type = value.GetType();
            if (type.IsValueType || type.IsPrimitive || type.IsEnum) return value;
            if (IsSerializableClass(type))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(copy, Copy(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }
}
