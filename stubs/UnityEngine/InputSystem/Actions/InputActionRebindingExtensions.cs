// Stand-in for UnityEngine.InputSystem.InputActionRebindingExtensions (Unity's Input System package):
// binding lookup by mask or control, display strings (composites as "W/A/S/D" or "Shift+A") and binding
// overrides, which re-resolve the action's controls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var bindings = action.m_Bindings;
            for (var i = 0; i < bindings.Count; i++)
            {
                if (bindingMask.Matches(bindings[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetBindingIndex(this InputAction action, string group = default, string path = default)
        {
            return action.GetBindingIndex(new InputBinding { groups = group, path = path });
        }

        public static int GetBindingIndexForControl(this InputAction action, InputControl control)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            return action.BindingIndexForControl(control);
        }

        public static InputBinding? GetBindingForControl(this InputAction action, InputControl control)
        {
            var index = action.GetBindingIndexForControl(control);
            return index >= 0 ? action.m_Bindings[index] : (InputBinding?)null;
        }

        // Display strings of all bindings (composites as one), joined with " | ".
        public static string GetBindingDisplayString(this InputAction action, InputBinding.DisplayStringOptions options = default, string group = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var mask = group != null ? InputBinding.MaskByGroup(group) : (InputBinding?)null;
            return action.GetBindingDisplayString(mask, options);
        }

        public static string GetBindingDisplayString(this InputAction action, InputBinding bindingMask, InputBinding.DisplayStringOptions options = default)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            return action.GetBindingDisplayString((InputBinding?)bindingMask, options);
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, InputBinding.DisplayStringOptions options = default)
        {
            return action.GetBindingDisplayString(bindingIndex, out _, out _, options);
        }

        public static string GetBindingDisplayString(this InputAction action, int bindingIndex, out string deviceLayoutName, out string controlPath,
            InputBinding.DisplayStringOptions options = default)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var bindings = action.m_Bindings;
            if (bindingIndex < 0 || bindingIndex >= bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            var binding = bindings[bindingIndex];
            if (!binding.isComposite)
            {
                return binding.ToDisplayString(out deviceLayoutName, out controlPath, options, action.FirstControlForBinding(bindingIndex));
            }
            deviceLayoutName = null;
            controlPath = null;
            var parts = new List<(string name, string text)>();
            for (var i = bindingIndex + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
            {
                var partOptions = options | InputBinding.DisplayStringOptions.DontIncludeInteractions;
                var text = bindings[i].ToDisplayString(out var partLayout, out _, partOptions, action.FirstControlForBinding(i));
                deviceLayoutName = deviceLayoutName ?? partLayout;
                parts.Add((bindings[i].name, text));
            }
            var compositeName = InteractionParser.SplitNameAndParameters(binding.effectivePath ?? string.Empty, null).ToLowerInvariant();
            string result;
            switch (compositeName)
            {
                case "2dvector":
                case "dpad":
                    result = JoinParts(parts, "/", "up", "left", "down", "right");
                    break;
                case "1daxis":
                case "axis":
                    result = JoinParts(parts, "/", "negative", "positive");
                    break;
                case "onemodifier":
                case "buttonwithonemodifier":
                    result = JoinParts(parts, "+", "modifier", "binding", "button");
                    break;
                case "twomodifiers":
                case "buttonwithtwomodifiers":
                    result = JoinParts(parts, "+", "modifier1", "modifier2", "binding", "button");
                    break;
                default:
                    result = string.Join("/", parts.Select(p => p.text).Where(t => !string.IsNullOrEmpty(t)));
                    break;
            }
            if ((options & InputBinding.DisplayStringOptions.DontIncludeInteractions) == 0)
            {
                var interactions = InteractionParser.DisplayNames((options & InputBinding.DisplayStringOptions.IgnoreBindingOverrides) != 0
                    ? binding.interactions
                    : binding.effectiveInteractions);
                if (interactions.Count > 0 && !string.IsNullOrEmpty(result))
                {
                    result = string.Join(" or ", interactions) + " " + result;
                }
            }
            return result;
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }
            action.ApplyBindingOverride(bindingIndex, new InputBinding { overridePath = path });
        }

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (bindingIndex < 0 || bindingIndex >= action.m_Bindings.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(bindingIndex));
            }
            var binding = action.m_Bindings[bindingIndex];
            binding.m_OverridePath = bindingOverride.overridePath;
            binding.m_OverrideInteractions = bindingOverride.overrideInteractions;
            binding.m_OverrideProcessors = bindingOverride.overrideProcessors;
            action.SetBinding(bindingIndex, binding);
        }

        // Overrides the first binding in the group (and with the path, when given) to newPath.
        public static void ApplyBindingOverride(this InputAction action, string newPath, string group = null, string path = null)
        {
            // Only the first matching binding gets the override here, whereas Unity applies it to
            // every binding of the action that matches the group and path.
            var index = action.GetBindingIndex(group, path);
            if (index >= 0)
            {
                action.ApplyBindingOverride(index, newPath);
            }
        }

        public static void RemoveBindingOverride(this InputAction action, int bindingIndex)
        {
            action.ApplyBindingOverride(bindingIndex, default(InputBinding));
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var changed = false;
            for (var i = 0; i < action.m_Bindings.Count; i++)
            {
                var binding = action.m_Bindings[i];
                if (!binding.hasOverrides)
                {
                    continue;
                }
                binding.m_OverridePath = null;
                binding.m_OverrideInteractions = null;
                binding.m_OverrideProcessors = null;
                action.m_Bindings[i] = binding;
                changed = true;
            }
            if (changed)
            {
                action.OnBindingsChanged();
            }
        }

        private static string GetBindingDisplayString(this InputAction action, InputBinding? mask, InputBinding.DisplayStringOptions options)
        {
            var texts = new List<string>();
            var bindings = action.m_Bindings;
            for (var i = 0; i < bindings.Count; i++)
            {
                var binding = bindings[i];
                if (binding.isPartOfComposite)
                {
                    continue;
                }
                if (mask.HasValue && !MaskMatches(mask.Value, bindings, i))
                {
                    continue;
                }
                var text = action.GetBindingDisplayString(i, options);
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
            }
            return string.Join(" | ", texts);
        }

        // A composite passes when one of its parts does.
        private static bool MaskMatches(InputBinding mask, List<InputBinding> bindings, int index)
        {
            if (mask.Matches(bindings[index]))
            {
                return true;
            }
            if (!bindings[index].isComposite)
            {
                return false;
            }
            for (var i = index + 1; i < bindings.Count && bindings[i].isPartOfComposite; i++)
            {
                if (mask.Matches(bindings[i]))
                {
                    return true;
                }
            }
            return false;
        }

        private static string JoinParts(List<(string name, string text)> parts, string separator, params string[] order)
        {
            var texts = new List<string>();
            foreach (var name in order)
            {
                var text = string.Join("|", parts.Where(p => string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase)).Select(p => p.text).Where(t => !string.IsNullOrEmpty(t)));
                if (!string.IsNullOrEmpty(text))
                {
                    texts.Add(text);
                }
            }
            return string.Join(separator, texts);
        }
    }
}
