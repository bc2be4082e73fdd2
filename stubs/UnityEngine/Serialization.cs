// Stand-in for Unity's serializer: default values of serialized fields and the field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies fields the way Instantiate does. References to engine objects are swapped through the
    /// map when present and kept otherwise, while arrays, lists and plain serializable classes are
    /// copied deeply. Nested plain classes stop at depth 7 here, where Unity's limit is 10.
    /// </summary>
    internal static class Serialization
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(Component) && type != typeof(Transform) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || type.Assembly == typeof(Object).Assembly))
                        yield return f;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t != typeof(string) && !t.IsArray && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        internal static void FillDefaults(object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (depth < 7 && IsPlainSerializable(t))
                {
                    var value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map, 0));
        }

        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            object mapped;
            if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
            var t = value.GetType();
            if (t.IsArray)
            {
                var source = (Array)value;
                var array = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) array.SetValue(Copy(source.GetValue(i), map, depth + 1), i);
                return array;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(Copy(item, map, depth + 1));
                return list;
            }
            if (depth < 7 && IsPlainSerializable(t))
            {
                var copy = Activator.CreateInstance(t, true);
                foreach (var f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }
}
