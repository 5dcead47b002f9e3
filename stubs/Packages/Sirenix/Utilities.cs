// Stand-in for Sirenix.Utilities (Odin's runtime utility library): the few helpers the project calls, with the
// plain behaviour their names give: fast member getters (built from reflection), the Unity-aware null check,
// Rect.SetCenter and DeAliasMethod.
using System;
using System.Reflection;
using UnityEngine;

namespace Sirenix.Utilities
{
    public delegate TResult ValueGetter<TInstance, TResult>(ref TInstance instance);

    public delegate void ValueSetter<TInstance, TValue>(ref TInstance instance, TValue value);

    public static class EmitUtilities
    {
        public static ValueGetter<TInstance, TResult> CreateInstanceFieldGetter<TInstance, TResult>(this FieldInfo fieldInfo)
        {
            if (fieldInfo == null)
            {
                throw new ArgumentNullException(nameof(fieldInfo));
            }
            if (fieldInfo.IsStatic)
            {
                throw new ArgumentException("Field cannot be static.");
            }
            return (ref TInstance instance) => (TResult)fieldInfo.GetValue(instance);
        }

        public static ValueSetter<TInstance, TValue> CreateInstanceFieldSetter<TInstance, TValue>(this FieldInfo fieldInfo)
        {
            if (fieldInfo == null)
            {
                throw new ArgumentNullException(nameof(fieldInfo));
            }
            if (fieldInfo.IsStatic)
            {
                throw new ArgumentException("Field cannot be static.");
            }
            return (ref TInstance instance, TValue value) =>
            {
                object boxed = instance;
                fieldInfo.SetValue(boxed, value);
                instance = (TInstance)boxed;
            };
        }

        public static ValueGetter<TInstance, TResult> CreateInstancePropertyGetter<TInstance, TResult>(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo));
            }
            MethodInfo getter = propertyInfo.GetGetMethod(true);
            if (getter == null)
            {
                throw new ArgumentException("Property " + propertyInfo.Name + " has no getter.");
            }
            if (getter.IsStatic)
            {
                throw new ArgumentException("Property cannot be static.");
            }
            return (ref TInstance instance) => (TResult)getter.Invoke(instance, null);
        }
    }

    public static class UnityExtensions
    {
        // True for a null reference and for a destroyed Unity object.
        public static bool SafeIsUnityNull(this UnityEngine.Object obj)
        {
            return (object)obj == null || obj == null;
        }
    }

    public static class RectExtensions
    {
        public static Rect SetCenter(this Rect rect, Vector2 center)
        {
            rect.center = center;
            return rect;
        }
    }

    public static class MethodInfoExtensions
    {
        // Odin wraps some methods in alias objects; a plain MethodInfo is its own original.
        public static MethodInfo DeAliasMethod(this MethodInfo method, bool throwOnNotAliased = false)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            // No alias type exists here, so every method counts as not aliased and a true flag
            // always throws; Odin returns the underlying method for its alias objects.
            if (throwOnNotAliased)
            {
                throw new ArgumentException("The method " + method.Name + " was not aliased.");
            }
            return method;
        }
    }
}
