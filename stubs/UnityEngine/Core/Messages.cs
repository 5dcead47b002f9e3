// Stand-in machinery for Unity's message dispatch (not a Unity type): finds a message method by name
// on a type and its bases, private ones included, and calls it, logging exceptions as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace StandIn
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived method called `name`, preferring one with `argCount` parameters, then one
        // with none (Unity calls a one-parameter message with or without its argument).
        internal static MethodInfo Find(Type type, string name, int argCount = 0)
        {
            var key = (type, name, argCount);
            if (s_cache.TryGetValue(key, out var cached))
            {
                return cached;
            }
            MethodInfo found = null;
            MethodInfo fallback = null;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (var method in t.GetMethods(Flags))
                {
                    if (method.Name != name || method.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int count = method.GetParameters().Length;
                    if (count == argCount)
                    {
                        found = method;
                        break;
                    }
                    if (count == 0 && fallback == null)
                    {
                        fallback = method;
                    }
                }
            }
            found = found ?? fallback;
            s_cache[key] = found;
            return found;
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name) != null;

        // Calls the message if the type has it; returns whether it was found.
        internal static bool Call(object target, string name, params object[] args)
        {
            args = args ?? Array.Empty<object>();
            var method = Find(target.GetType(), name, args.Length);
            if (method == null)
            {
                return false;
            }
            Invoke(target, method, args);
            return true;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            object[] callArgs = parameters.Length == 0 ? null : new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                callArgs[i] = i < args.Length ? args[i] : (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null);
            }
            try
            {
                return method.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogException(e.InnerException ?? e, target as UnityEngine.Object);
                return null;
            }
        }
    }
}
