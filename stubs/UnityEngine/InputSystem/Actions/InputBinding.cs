// Stand-in for UnityEngine.InputSystem.InputBinding (Unity's Input System package): a binding's path,
// interactions, processors, groups and action, with overrides, composite flags, mask matching and
// display strings ("Space", "A", "Hold Space", "Space [Keyboard]").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontOmitDevice = 1 << 1,
            DontIncludeInteractions = 1 << 2,
            IgnoreBindingOverrides = 1 << 3,
        }

        [Flags]
        internal enum Flags
        {
            None = 0,
            Composite = 1 << 2,
            PartOfComposite = 1 << 3,
        }

        [SerializeField] internal string m_Name;
        [SerializeField] internal string m_Id;
        [SerializeField] internal string m_Path;
        [SerializeField] internal string m_Interactions;
        [SerializeField] internal string m_Processors;
        [SerializeField] internal string m_Groups;
        [SerializeField] internal string m_Action;
        [SerializeField] internal Flags m_Flags;
        [NonSerialized] internal string m_OverridePath;
        [NonSerialized] internal string m_OverrideInteractions;
        [NonSerialized] internal string m_OverrideProcessors;

        public InputBinding(string path, string action = null, string groups = null, string processors = null,
            string interactions = null, string name = null)
        {
            m_Path = path;
            m_Action = action;
            m_Groups = groups;
            m_Processors = processors;
            m_Interactions = interactions;
            m_Name = name;
            m_Id = null;
            m_Flags = Flags.None;
            m_OverridePath = null;
            m_OverrideInteractions = null;
            m_OverrideProcessors = null;
        }

        public string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        public Guid id
        {
            get => string.IsNullOrEmpty(m_Id) ? default : new Guid(m_Id);
            set => m_Id = value == default ? null : value.ToString();
        }

        public string path
        {
            get => m_Path;
            set => m_Path = value;
        }

        public string overridePath
        {
            get => m_OverridePath;
            set => m_OverridePath = value;
        }

        public string interactions
        {
            get => m_Interactions;
            set => m_Interactions = value;
        }

        public string overrideInteractions
        {
            get => m_OverrideInteractions;
            set => m_OverrideInteractions = value;
        }

        public string processors
        {
            get => m_Processors;
            set => m_Processors = value;
        }

        public string overrideProcessors
        {
            get => m_OverrideProcessors;
            set => m_OverrideProcessors = value;
        }

        public string groups
        {
            get => m_Groups;
            set => m_Groups = value;
        }

        public string action
        {
            get => m_Action;
            set => m_Action = value;
        }

        public bool isComposite
        {
            get => (m_Flags & Flags.Composite) != 0;
            set => m_Flags = value ? m_Flags | Flags.Composite : m_Flags & ~Flags.Composite;
        }

        public bool isPartOfComposite
        {
            get => (m_Flags & Flags.PartOfComposite) != 0;
            set => m_Flags = value ? m_Flags | Flags.PartOfComposite : m_Flags & ~Flags.PartOfComposite;
        }

        public string effectivePath => m_OverridePath ?? m_Path;

        public string effectiveInteractions => m_OverrideInteractions ?? m_Interactions;

        public string effectiveProcessors => m_OverrideProcessors ?? m_Processors;

        public bool hasOverrides => m_OverridePath != null || m_OverrideInteractions != null || m_OverrideProcessors != null;

        public static InputBinding MaskByGroup(string group) => new InputBinding { groups = group };

        public static InputBinding MaskByGroups(params string[] groups) => new InputBinding { groups = string.Join(Separator.ToString(), groups.Where(g => !string.IsNullOrEmpty(g))) };

        // True when every part set in this mask (name, path, action, groups, id) fits the binding.
        public bool Matches(InputBinding binding)
        {
            if (!string.IsNullOrEmpty(m_Name) && !string.Equals(m_Name, binding.m_Name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(m_Path)
                && !string.Equals(m_Path, binding.m_Path, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(m_Path, binding.effectivePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(m_Action) && !ActionMatches(m_Action, binding.m_Action))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(m_Groups))
            {
                var bindingGroups = Split(binding.m_Groups);
                if (!Split(m_Groups).Any(g => bindingGroups.Contains(g, StringComparer.OrdinalIgnoreCase)))
                {
                    return false;
                }
            }
            if (!string.IsNullOrEmpty(m_Id) && id != binding.id)
            {
                return false;
            }
            return true;
        }

        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null)
        {
            return ToDisplayString(out _, out _, options, control);
        }

        public string ToDisplayString(out string deviceLayoutName, out string controlPath, DisplayStringOptions options = default, InputControl control = null)
        {
            deviceLayoutName = null;
            controlPath = null;
            var ignoreOverrides = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0;
            var bindingPath = ignoreOverrides ? m_Path : effectivePath;
            if (isComposite)
            {
                return InteractionParser.SplitNameAndParameters(bindingPath ?? string.Empty, null);
            }
            var useShortNames = (options & DisplayStringOptions.DontUseShortDisplayNames) == 0;
            var showDevice = (options & DisplayStringOptions.DontOmitDevice) != 0;
            string text;
            if (control != null && !string.IsNullOrEmpty(bindingPath) && InputControlPath.Matches(bindingPath, control))
            {
                deviceLayoutName = control.device.layout;
                controlPath = control.path;
                text = control.GetDisplayPath(useShortNames);
                if (showDevice)
                {
                    text += $" [{control.device.displayName}]";
                }
            }
            else
            {
                var humanOptions = InputControlPath.HumanReadableStringOptions.None;
                if (!showDevice)
                {
                    humanOptions |= InputControlPath.HumanReadableStringOptions.OmitDevice;
                }
                if (useShortNames)
                {
                    humanOptions |= InputControlPath.HumanReadableStringOptions.UseShortNames;
                }
                text = InputControlPath.ToHumanReadableString(bindingPath, out deviceLayoutName, out controlPath, humanOptions);
            }
            if ((options & DisplayStringOptions.DontIncludeInteractions) == 0)
            {
                var interactionNames = InteractionParser.DisplayNames(ignoreOverrides ? m_Interactions : effectiveInteractions);
                if (interactionNames.Count > 0 && !string.IsNullOrEmpty(text))
                {
                    text = string.Join(" or ", interactionNames) + " " + text;
                }
            }
            return text;
        }

        public bool Equals(InputBinding other)
        {
            return string.Equals(effectivePath, other.effectivePath, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveInteractions, other.effectiveInteractions, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveProcessors, other.effectiveProcessors, StringComparison.OrdinalIgnoreCase)
                && string.Equals(m_Groups, other.m_Groups, StringComparison.OrdinalIgnoreCase)
                && string.Equals(m_Action, other.m_Action, StringComparison.OrdinalIgnoreCase)
                && string.Equals(m_Name, other.m_Name, StringComparison.OrdinalIgnoreCase)
                && m_Flags == other.m_Flags;
        }

        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);

        public override int GetHashCode() => (effectivePath?.ToLowerInvariant().GetHashCode() ?? 0) ^ (m_Action?.ToLowerInvariant().GetHashCode() ?? 0);

        public static bool operator ==(InputBinding left, InputBinding right) => left.Equals(right);

        public static bool operator !=(InputBinding left, InputBinding right) => !left.Equals(right);

        public override string ToString()
        {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(m_Action))
            {
                builder.Append(m_Action).Append(':');
            }
            builder.Append(effectivePath);
            if (!string.IsNullOrEmpty(m_Groups))
            {
                builder.Append('[').Append(m_Groups).Append(']');
            }
            return builder.ToString();
        }

        private static string[] Split(string text) => string.IsNullOrEmpty(text)
            ? Array.Empty<string>()
            : text.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

        private static bool ActionMatches(string mask, string bindingAction)
        {
            if (string.IsNullOrEmpty(bindingAction))
            {
                return false;
            }
            if (string.Equals(mask, bindingAction, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var slash = mask.LastIndexOf('/');
            return slash >= 0 && string.Equals(mask.Substring(slash + 1), bindingAction, StringComparison.OrdinalIgnoreCase);
        }
    }
}
