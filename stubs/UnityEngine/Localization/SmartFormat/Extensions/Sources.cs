// Stand-in for the default sources of UnityEngine.Localization.SmartFormat.Extensions (Unity's
// Localization package, its SmartFormat fork): argument index, dictionary key, reflection member, and
// persistent (local) variables with the Begin/EndUpdating batch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization.SmartFormat.Extensions
{
    /// <summary>Evaluates a whole-number first selector as the index of a Format argument: "{0}", "{1}".</summary>
    [Serializable]
    public class DefaultSource : ISource
    {
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            if (selectorInfo.SelectorIndex != 0
                || !int.TryParse(selectorInfo.SelectorText, NumberStyles.None, CultureInfo.InvariantCulture, out var index))
            {
                return false;
            }

            var args = selectorInfo.FormatDetails?.OriginalArgs;
            if (args == null || index >= args.Count)
            {
                return false;
            }

            selectorInfo.Result = args[index];
            return true;
        }
    }

    /// <summary>Evaluates a selector as a key of a dictionary current value.</summary>
    [Serializable]
    public class DictionarySource : ISource
    {
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            var key = selectorInfo.SelectorText;
            var comparer = selectorInfo.FormatDetails.Formatter.Settings.GetCaseSensitivityComparer();

            switch (selectorInfo.CurrentValue)
            {
                case IDictionary dictionary:
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        if (comparer.Equals(entry.Key?.ToString(), key))
                        {
                            selectorInfo.Result = entry.Value;
                            return true;
                        }
                    }

                    return false;

                case IEnumerable<KeyValuePair<string, object>> pairs:
                    foreach (var pair in pairs)
                    {
                        if (comparer.Equals(pair.Key, key))
                        {
                            selectorInfo.Result = pair.Value;
                            return true;
                        }
                    }

                    return false;

                default:
                    return false;
            }
        }
    }

    /// <summary>Evaluates a selector as a public property, field or parameterless method of the current value.</summary>
    [Serializable]
    public class ReflectionSource : ISource
    {
        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            var current = selectorInfo.CurrentValue;
            var name = selectorInfo.SelectorText;
            if (current == null || string.IsNullOrEmpty(name))
            {
                return false;
            }

            var comparison = selectorInfo.FormatDetails.Formatter.Settings.GetCaseSensitivityComparison();
            foreach (var member in current.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!string.Equals(member.Name, name, comparison))
                {
                    continue;
                }

                switch (member)
                {
                    case PropertyInfo property when property.CanRead && property.GetIndexParameters().Length == 0:
                        selectorInfo.Result = property.GetValue(current);
                        return true;

                    case FieldInfo field:
                        selectorInfo.Result = field.GetValue(current);
                        return true;

                    case MethodInfo method when method.GetParameters().Length == 0 && method.ReturnType != typeof(void) && !method.IsGenericMethodDefinition:
                        selectorInfo.Result = method.Invoke(current, null);
                        return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Evaluates a selector as a variable: first among the local variables of the LocalizedString being
    /// formatted, then among those of a variable-group current value. A variable that raises
    /// ValueChanged is added to the format cache's triggers so the string refreshes when it changes.
    /// </summary>
    [Serializable]
    public class PersistentVariablesSource : ISource
    {
        private static int _updateDepth;

        /// <summary>Raised once when the outermost EndUpdating closes a batch; handlers are cleared after.</summary>
        internal static event Action EndUpdate;

        /// <summary>Whether a batch of variable changes is open; strings defer their refresh to its end.</summary>
        public static bool IsUpdating => _updateDepth > 0;

        public static void BeginUpdating() => _updateDepth++;

        public static void EndUpdating()
        {
            if (_updateDepth == 0 || --_updateDepth > 0)
            {
                return;
            }

            var handlers = EndUpdate;
            EndUpdate = null;
            handlers?.Invoke();
        }

        internal static void ResetState()
        {
            _updateDepth = 0;
            EndUpdate = null;
        }

        public bool TryEvaluateSelector(ISelectorInfo selectorInfo)
        {
            var name = selectorInfo.SelectorText;
            var cache = selectorInfo.FormatDetails?.FormatCache;
            IVariable variable;

            if (selectorInfo.SelectorIndex == 0 && cache?.LocalVariables != null && cache.LocalVariables.TryGetValue(name, out variable))
            {
            }
            else if (selectorInfo.CurrentValue is IVariableGroup group && group.TryGetValue(name, out variable))
            {
            }
            else
            {
                return false;
            }

            if (cache != null && variable is IVariableValueChanged changed && !cache.VariableTriggers.Contains(changed))
            {
                cache.VariableTriggers.Add(changed);
            }

            selectorInfo.Result = variable?.GetSourceValue(selectorInfo);
            return true;
        }
    }
}
