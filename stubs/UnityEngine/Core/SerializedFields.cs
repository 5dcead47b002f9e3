// Stand-in machinery (not a Unity type): the rules by which Unity serializes fields, shared by
// Object.Instantiate and JsonUtility. A field is serialized when it is an instance field, not readonly,
// not [NonSerialized], public or [SerializeField]/[SerializeReference], and of a serializable type:
// primitives, enums, strings, UnityEngine.Object references, Unity's structs, [Serializable] structs and
// classes, and one-dimensional arrays or List<T> of those. For the stand-ins' own types (this assembly)
// every instance field that is not [NonSerialized] counts, as their state stands for Unity's native data.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace StandIn
{
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_cache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly s_standIns = typeof(SerializedFields).Assembly;

        // Types whose own fields are the core's bookkeeping, copied by hand rather than as data.
        private static readonly HashSet<Type> s_coreTypes = new HashSet<Type>
        {
            typeof(UnityEngine.Object), typeof(UnityEngine.Component), typeof(UnityEngine.Behaviour),
            typeof(UnityEngine.MonoBehaviour), typeof(UnityEngine.Transform), typeof(UnityEngine.GameObject),
            typeof(UnityEngine.ScriptableObject)
        };

        internal static bool IsStandInType(Type type) => type.Assembly == s_standIns;

        // The serialized fields of `type` and its bases (base fields first).
        internal static FieldInfo[] Of(Type type)
        {
            if (s_cache.TryGetValue(type, out var cached))
            {
                return cached;
            }
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && !s_coreTypes.Contains(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            foreach (var t in chain)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        fields.Add(field);
                    }
                }
            }
            var result = fields.ToArray();
            s_cache[type] = result;
            return result;
        }

        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsNotSerialized || field.IsInitOnly || field.IsLiteral || typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            if (field.IsDefined(typeof(UnityEngine.SerializeReference), true))
            {
                return true;
            }
            if (IsStandInType(field.DeclaringType))
            {
                return IsSerializableType(field.FieldType, true);
            }
            if (!field.IsPublic && !field.IsDefined(typeof(UnityEngine.SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, false);
        }

        internal static bool IsListType(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        internal static bool IsSerializableType(Type type, bool relaxed)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType(), relaxed);
            }
            if (IsListType(type))
            {
                return IsSerializableElement(type.GetGenericArguments()[0], relaxed);
            }
            return IsSerializableElement(type, relaxed);
        }

        private static bool IsSerializableElement(Type type, bool relaxed)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type == typeof(IntPtr) || type.IsGenericTypeDefinition)
            {
                return false;
            }
            if (type.IsArray || IsListType(type))
            {
                return relaxed && IsSerializableType(type, true);
            }
            if (type.IsValueType)
            {
                return relaxed || type.IsSerializable || IsStandInType(type) || (type.Namespace ?? "").StartsWith("UnityEngine", StringComparison.Ordinal);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                return false;
            }
            if (IsStandInType(type))
            {
                return true;
            }
            return type.IsSerializable && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }
            // A new object gets what Unity's serializer gives it: serialized fields of [Serializable]
        // classes, arrays, lists and strings are never null (classes nested at most 7 deep).
        internal static void FillDefaults(object target, int depth = 0)
        {
            if (target == null || depth > 7 || IsStandInType(target.GetType()))
            {
                return;
            }
            foreach (var field in Of(target.GetType()))
            {
                var type = field.FieldType;
                if (field.GetValue(target) != null || type.IsValueType || field.IsDefined(typeof(UnityEngine.SerializeReference), true)
                    || typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    continue;
                }
                object value;
                if (type == typeof(string))
                {
                    value = "";
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(type, true);
                    FillDefaults(value, depth + 1);
                }
                else if (!IsListType(type))
                {
                    // Without a parameterless constructor Unity still creates the object, with
                    // no constructor run (as Instantiate does here).
                    value = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                    FillDefaults(value, depth + 1);
                }
                else
                {
                    continue;
                }
                field.SetValue(target, value);
            }
        }
}
}
