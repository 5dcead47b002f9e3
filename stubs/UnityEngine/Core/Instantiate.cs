// Stand-in for UnityEngine.Object.Instantiate (Unity's core module): clones a GameObject hierarchy (or a
// component's GameObject, returning the clone's matching component), a ScriptableObject or another
// Object, copying the fields Unity serializes (see SerializedFields.cs). [Serializable] plain classes,
// arrays and lists are copied deeply; UnityEngine.Object references that point inside the cloned
// hierarchy are redirected to the clones. The clone wakes (Awake/OnEnable) once complete and parented.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using StandIn;

namespace UnityEngine
{
    public partial class Object
    {
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneHierarchy(go, parent, worldPositionStays, position, rotation).root;
            }
            if (original is Component component)
            {
                var (_, map) = CloneHierarchy(component.gameObject, parent, worldPositionStays, position, rotation);
                return map[component];
            }
            return CloneAsset(original);
        }

        private static Object CloneAsset(Object original)
        {
            var type = original.GetType();
            Object clone;
            if (type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                clone = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                clone = (Object)FormatterServices.GetUninitializedObject(type);
                clone.AssignNewIdentity();
            }
            var copier = new FieldCopier(new Dictionary<Object, Object> { { original, clone } });
            copier.CopyFields(original, clone, 0);
            clone.name = original.name + "(Clone)";
            clone.hideFlags = original.hideFlags;
            (clone as ScriptableObject)?.Awaken();
            return clone;
        }

        private static (GameObject root, Dictionary<Object, Object> map) CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var root = new GameObject(original.name + "(Clone)", false);
            BuildClone(original, root, map);
            var copier = new FieldCopier(map);
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyComponent(from, (Component)pair.Value, copier);
                }
            }

            var originalTransform = original.transform;
            var transform = root.transform;
            if (parent != null && !position.HasValue && !worldPositionStays)
            {
                transform.SetParent(parent, false);
            }
            else
            {
                transform.localRotation = originalTransform.rotation;
                transform.localPosition = originalTransform.position;
                if (parent != null)
                {
                    transform.SetParent(parent, position.HasValue ? false : worldPositionStays);
                }
            }
            if (position.HasValue)
            {
                transform.localScale = originalTransform.localScale;
                transform.rotation = rotation.Value;
                transform.position = position.Value;
            }
            if (original.activeSelf)
            {
                root.SetActive(true);
            }
            return (root, map);
        }

        // Creates the clone's components and children (all still inactive) and records the pairs.
        private static void BuildClone(GameObject original, GameObject clone, Dictionary<Object, Object> map)
        {
            map[original] = clone;
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.isStatic = original.isStatic;
            clone.hideFlags = original.hideFlags;
            foreach (var component in original.ComponentList)
            {
                if (!component.IsAlive)
                {
                    continue;
                }
                var copy = component is Transform && component.GetType() == clone.transform.GetType()
                    ? clone.transform
                    : clone.AddComponentForClone(component.GetType());
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
            {
                var childClone = new GameObject(child.gameObject.name, child.gameObject.activeSelf);
                childClone.transform.SetParent(clone.transform, false);
                BuildClone(child.gameObject, childClone, map);
            }
        }

        private static void CopyComponent(Component from, Component to, FieldCopier copier)
        {
            copier.CopyFields(from, to, 0);
            if (from is Transform fromTransform && to is Transform toTransform)
            {
                toTransform.localPosition = fromTransform.localPosition;
                toTransform.localRotation = fromTransform.localRotation;
                toTransform.localScale = fromTransform.localScale;
            }
            if (from is Behaviour fromBehaviour && to is Behaviour toBehaviour)
            {
                toBehaviour.SetEnabledRaw(fromBehaviour.enabled);
            }
            to.hideFlags = from.hideFlags;
        }

        // Copies serialized field values, deep for plain data, redirecting references to cloned objects.
        private sealed class FieldCopier
        {
            private const int MaxDepth = 10;
            private readonly Dictionary<Object, Object> _map;
            private readonly Dictionary<object, object> _references = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            public FieldCopier(Dictionary<Object, Object> map)
            {
                _map = map;
            }

            public void CopyFields(object from, object to, int depth)
            {
                (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                foreach (var field in SerializedFields.Of(from.GetType()))
                {
                    bool byReference = field.IsDefined(typeof(SerializeReference), true);
                    field.SetValue(to, CloneValue(field.GetValue(from), depth + 1, byReference));
                }
                (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }

            private object CloneValue(object value, int depth, bool byReference)
            {
                switch (value)
                {
                    // A null value stays null in the clone here, unlike Unity, whose serializer
                    // gives a null field of a [Serializable] class, array or list type (without
                    // [SerializeReference]) a new empty instance in the clone.
                    case null:
                        return null;
                    case Object unityObject:
                        return (object)unityObject != null && _map.TryGetValue(unityObject, out var clone) ? clone : unityObject;
                    case string _:
                        return value;
                }
                // The copy is built from the value's runtime type, so a subclass held in a plain
                // field keeps its subclass here, unlike Unity, which serializes such a field as
                // its declared type unless it has [SerializeReference].
                var type = value.GetType();
                if (type.IsPrimitive || type.IsEnum)
                {
                    return value;
                }
                if (depth > MaxDepth)
                {
                    return null;
                }
                if (byReference && !type.IsValueType && _references.TryGetValue(value, out var shared))
                {
                    return shared;
                }
                if (value is Array array)
                {
                    var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CloneValue(array.GetValue(i), depth + 1, byReference), i);
                    }
                    return copy;
                }
                if (SerializedFields.IsListType(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in (IList)value)
                    {
                        list.Add(CloneValue(item, depth + 1, byReference));
                    }
                    return list;
                }
                if (type.IsValueType)
                {
                    if (!HoldsReferences(type))
                    {
                        return value;
                    }
                    object boxed = RuntimeCopy(value);
                    CopyFields(value, boxed, depth);
                    return boxed;
                }
                object instance = type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : FormatterServices.GetUninitializedObject(type);
                if (byReference)
                {
                    _references[value] = instance;
                }
                CopyFields(value, instance, depth);
                return instance;
            }

            private static readonly Dictionary<Type, bool> s_holdsReferences = new Dictionary<Type, bool>();

            // Whether a struct has serialized fields that need a deep copy (not plain values).
            private static bool HoldsReferences(Type type)
            {
                if (s_holdsReferences.TryGetValue(type, out bool holds))
                {
                    return holds;
                }
                s_holdsReferences[type] = false;
                foreach (var field in SerializedFields.Of(type))
                {
                    var fieldType = field.FieldType;
                    if (!(fieldType.IsPrimitive || fieldType.IsEnum || fieldType == typeof(string)) && (!fieldType.IsValueType || HoldsReferences(fieldType)))
                    {
                        holds = true;
                        break;
                    }
                }
                s_holdsReferences[type] = holds;
                return holds;
            }

            // A fresh boxed copy of a struct (so field writes don't touch the original box).
            private static object RuntimeCopy(object value)
            {
                var copy = FormatterServices.GetUninitializedObject(value.GetType());
                foreach (var field in value.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    field.SetValue(copy, field.GetValue(value));
                }
                return copy;
            }
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }
}
