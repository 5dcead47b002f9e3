/*
 * Editor-only registration entry points for driver objects, written as extension methods on any
 * UnityEngine.Object that implements IPropertyDriverObject. Each is marked Conditional on
 * UNITY_EDITOR, so wherever that symbol is not defined the compiler removes every call, and its
 * argument expressions are never evaluated.
 */
using System.Diagnostics;

namespace Rentetor.Tools.PropertyDriver
{
    [SafeInitializeOnLoad]
    public static class DrivenPropertyManager 
    {
        [Conditional("UNITY_EDITOR")]
        public static void RegisterDriver<T>(this T driver) where T : UnityEngine.Object, IPropertyDriverObject
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void UnregisterDriver<T>(this T driver) where T : UnityEngine.Object, IPropertyDriverObject
        {
        }
        
        [Conditional("UNITY_EDITOR")]
        public static void RegisterDriver<T>(this T driver, bool toggle) where T : UnityEngine.Object, IPropertyDriverObject
        {
        }
    }
}
