// Stand-in for Unity's serializer rules: which fields are serialized (public or [SerializeField],
// not static, const, readonly or [NonSerialized], of a serializable type) and how Instantiate
// copies them. JsonUtility reads the same rules.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serial
    {
        // Value: primitives, strings, enums. Reference: UnityEngine.Object. Composite: a
        // [Serializable] class or struct of one's own. List: List<T> of those.
        internal enum Kind { None, Value, Reference, Composite, List }

        private static readonly ConcurrentDictionary<Type, Kind> s_Kinds = new ConcurrentDictionary<Type, Kind>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        internal static Kind KindOf(Type t) => s_Kinds.GetOrAdd(t, Classify);

        private static Kind Classify(Type t)
        {
            if (t.IsEnum || t == typeof(string) || (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr))) return Kind.Value;
            if (typeof(Object).IsAssignableFrom(t)) return Kind.Reference;
            Type element = ElementOf(t);
            if (element != null)
            {
                Kind k = KindOf(element);
                bool ok = k == Kind.Value || k == Kind.Reference || k == Kind.Composite;
                return ok ? Kind.List : Kind.None;
            }
            bool system = t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));
            if (t.IsDefined(typeof(SerializableAttribute), false) && !system && !t.IsAbstract && !t.IsInterface
                && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t)) return Kind.Composite;
            return Kind.None;
        }

        internal static Type ElementOf(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        // Serialized fields, base classes first.
        internal static FieldInfo[] Fields(Type t) => s_Fields.GetOrAdd(t, Collect);

        private static FieldInfo[] Collect(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            var fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (KindOf(f.FieldType) != Kind.None) fields.Add(f);
                }
            }
            return fields.ToArray();
        }

        // A new object as Unity makes one: the parameterless constructor (any access) if there is
        // one, so field initializers run; a blank object otherwise.
        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor == null ? RuntimeHelpers.GetUninitializedObject(t) : ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        // Unity's loader never leaves a serialized string, list or [Serializable] class null.
        internal static T FillDefaults<T>(T obj, int depth = 0)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null || f.FieldType.IsValueType) continue;
                Kind kind = KindOf(f.FieldType);
                if (f.FieldType == typeof(string)) f.SetValue(obj, string.Empty);
                else if (kind == Kind.List) f.SetValue(obj, Create(f.FieldType));
                else if (kind == Kind.Composite && depth < 7) f.SetValue(obj, FillDefaults(Create(f.FieldType), depth + 1));
            }
            return obj;
        }

        internal static void CopyFields(object from, object to, Type t, IDictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(t)) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
        }

        // Deep copy by the declared type; Object references found in the map become the copies.
        private static object Copy(object value, Type t, IDictionary<Object, Object> map)
        {
            switch (KindOf(t))
            {
                case Kind.Reference:
                    return value is Object o && map != null && map.TryGetValue(o, out Object copy) ? copy : value;
                case Kind.Composite:
                    if (value == null) return null;
                    object fresh = Create(t);
                    CopyFields(value, fresh, t, map);
                    return fresh;
                case Kind.List:
                {
                    if (!(value is IList source)) return null;
                    Type element = ElementOf(t);
                    var list = (IList)Create(t);
                    foreach (object item in source) list.Add(Copy(item, element, map));
                    return list;
                }
                default:
                    return value;
            }
        }
    }
}
