// Stand-in for UnityEngine.InputSystem.IInputInteraction and the hold, press and tap interactions of
// UnityEngine.InputSystem.Interactions (Unity's Input System package). Interaction strings such as
// "hold(duration=1)" or "press(behavior=2)" are parsed into these; InputAction runs their phases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.InputSystem.Interactions;

namespace UnityEngine.InputSystem
{
    public interface IInputInteraction
    {
        /// <summary>
        /// Unity's IInputInteraction also declares Process(ref InputInteractionContext), which
        /// drives an interaction's phases; this stub has only Reset.
        /// </summary>
        void Reset();
    }

    internal static class InteractionParser
    {
        /// <summary>
        /// Only hold, press and tap are known here, so ParseFirst skips "slowTap" and "multiTap"
        /// entries, while Unity registers SlowTapInteraction and MultiTapInteraction by default.
        /// </summary>
        private static readonly Dictionary<string, Type> s_Interactions = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "hold", typeof(HoldInteraction) },
            { "press", typeof(PressInteraction) },
            { "tap", typeof(TapInteraction) },
        };

        private static readonly Dictionary<string, string> s_DisplayNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "hold", "Hold" },
            { "press", "Press" },
            { "tap", "Tap" },
            { "slowTap", "Long Tap" },
            { "multiTap", "Multi-Tap" },
        };

        // The first known interaction of a ';'-separated list, with its parameters applied; null for none.
        public static IInputInteraction ParseFirst(string interactions)
        {
            if (string.IsNullOrEmpty(interactions))
            {
                return null;
            }
            foreach (var entry in interactions.Split(InputBinding.Separator))
            {
                var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var name = SplitNameAndParameters(entry, parameters);
                if (!s_Interactions.TryGetValue(name, out var type))
                {
                    continue;
                }
                var interaction = (IInputInteraction)Activator.CreateInstance(type);
                foreach (var parameter in parameters)
                {
                    var field = type.GetField(parameter.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (field == null)
                    {
                        continue;
                    }
                    if (field.FieldType.IsEnum)
                    {
                        field.SetValue(interaction, Enum.ToObject(field.FieldType, int.Parse(parameter.Value, CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        field.SetValue(interaction, Convert.ChangeType(parameter.Value, field.FieldType, CultureInfo.InvariantCulture));
                    }
                }
                return interaction;
            }
            return null;
        }

        public static List<string> DisplayNames(string interactions)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(interactions))
            {
                return result;
            }
            foreach (var entry in interactions.Split(InputBinding.Separator))
            {
                var name = SplitNameAndParameters(entry, null);
                if (name.Length == 0)
                {
                    continue;
                }
                result.Add(s_DisplayNames.TryGetValue(name, out var display) ? display : char.ToUpperInvariant(name[0]) + name.Substring(1));
            }
            return result;
        }

        // "name(a=1,b=2)" -> "name", filling parameters when given.
        public static string SplitNameAndParameters(string text, Dictionary<string, string> parameters)
        {
            text = text.Trim();
            var open = text.IndexOf('(');
            if (open < 0)
            {
                return text;
            }
            var close = text.LastIndexOf(')');
            if (close < open)
            {
                close = text.Length;
            }
            if (parameters != null)
            {
                foreach (var pair in text.Substring(open + 1, close - open - 1).Split(','))
                {
                    var equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        parameters[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
                    }
                }
            }
            return text.Substring(0, open).Trim();
        }
    }
}

namespace UnityEngine.InputSystem.Interactions
{
    public enum PressBehavior
    {
        PressOnly = 0,
        ReleaseOnly = 1,
        PressAndRelease = 2,
    }

    // Started on press, performed once held for `duration` (default InputSettings.defaultHoldTime),
    // canceled on an earlier release or on release after performing.
    public class HoldInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;

        public float durationOrDefault => duration > 0 ? duration : InputSystem.settings.defaultHoldTime;

        public float pressPointOrDefault => pressPoint > 0 ? pressPoint : InputSystem.settings.defaultButtonPressPoint;

        /// <summary>
        /// Does nothing in this stub, whereas Unity's HoldInteraction uses Reset to clear the press
        /// time it records while processing.
        /// </summary>
        public void Reset()
        {
        }
    }

    public class PressInteraction : IInputInteraction
    {
        public float pressPoint;
        public PressBehavior behavior;

        public float pressPointOrDefault => pressPoint > 0 ? pressPoint : InputSystem.settings.defaultButtonPressPoint;

        public void Reset()
        {
        }
    }

    // Performed when pressed and released within `duration` (default InputSettings.defaultTapTime).
    public class TapInteraction : IInputInteraction
    {
        public float duration;
        public float pressPoint;

        public float durationOrDefault => duration > 0 ? duration : InputSystem.settings.defaultTapTime;

        public float pressPointOrDefault => pressPoint > 0 ? pressPoint : InputSystem.settings.defaultButtonPressPoint;

        /// <summary>
        /// Empty in this stub, whereas Unity's TapInteraction clears the tap start time it records
        /// while processing.
        /// </summary>
        public void Reset()
        {
        }
    }
}
