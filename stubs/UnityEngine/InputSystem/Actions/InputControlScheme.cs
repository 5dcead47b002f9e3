// Stand-in for UnityEngine.InputSystem.InputControlScheme (Unity's Input System package): a named set of
// device requirements and the binding group its bindings carry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        [SerializeField] internal string m_Name;
        [SerializeField] internal string m_BindingGroup;
        [SerializeField] internal DeviceRequirement[] m_DeviceRequirements;

        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            m_Name = name;
            m_BindingGroup = bindingGroup;
            m_DeviceRequirements = devices?.ToArray() ?? Array.Empty<DeviceRequirement>();
        }

        public string name => m_Name;

        public string bindingGroup
        {
            get => string.IsNullOrEmpty(m_BindingGroup) ? m_Name : m_BindingGroup;
            set => m_BindingGroup = value;
        }

        public ReadOnlyArray<DeviceRequirement> deviceRequirements => m_DeviceRequirements ?? Array.Empty<DeviceRequirement>();

        // True if one of the requirements names this device.
        public bool SupportsDevice(InputDevice device)
        {
            // A null device gives false in this stub, unlike Unity, which throws
            // ArgumentNullException.
            if (device == null || m_DeviceRequirements == null)
            {
                return false;
            }
            return m_DeviceRequirements.Any(r => !string.IsNullOrEmpty(r.controlPath) && InputControlPath.TryFindControl(device, r.controlPath) != null);
        }

        public static InputControlScheme? FindControlSchemeForDevice<TSchemes>(InputDevice device, TSchemes schemes)
            where TSchemes : IEnumerable<InputControlScheme>
        {
            foreach (var scheme in schemes)
            {
                if (scheme.SupportsDevice(device))
                {
                    return scheme;
                }
            }
            return null;
        }

        // Adds to `picked` one device per requirement not met by a device already picked, taken from the
        // candidates (favored first); an OR requirement is an alternative to the one before it. False if a
        // required device is missing.
        internal bool TryPickDevices(IEnumerable<InputDevice> candidates, InputDevice favored, List<InputDevice> picked)
        {
            var available = candidates.ToList();
            if (favored != null && available.Remove(favored))
            {
                available.Insert(0, favored);
            }
            var used = new List<InputDevice>();
            var groupSatisfied = true;
            var first = true;
            foreach (var requirement in deviceRequirements)
            {
                if (!requirement.isOR)
                {
                    if (!first && !groupSatisfied)
                    {
                        return false;
                    }
                    groupSatisfied = false;
                }
                first = false;
                if (groupSatisfied)
                {
                    continue;
                }
                var path = requirement.controlPath;
                var device = picked.Concat(available).FirstOrDefault(d => !used.Contains(d) && !string.IsNullOrEmpty(path)
                    && InputControlPath.TryFindControl(d, path) != null);
                if (device != null)
                {
                    used.Add(device);
                    if (!picked.Contains(device))
                    {
                        picked.Add(device);
                    }
                    groupSatisfied = true;
                }
                else if (requirement.isOptional)
                {
                    groupSatisfied = true;
                }
            }
            return groupSatisfied;
        }

        public bool Equals(InputControlScheme other)
        {
            if (!string.Equals(m_Name, other.m_Name, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(bindingGroup, other.bindingGroup, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var mine = m_DeviceRequirements ?? Array.Empty<DeviceRequirement>();
            var theirs = other.m_DeviceRequirements ?? Array.Empty<DeviceRequirement>();
            // Here the requirements must match in the same order. Unity compares them regardless
            // of order.
            return mine.SequenceEqual(theirs);
        }

        public override bool Equals(object obj) => obj is InputControlScheme other && Equals(other);

        public override int GetHashCode() => m_Name?.ToLowerInvariant().GetHashCode() ?? 0;

        public static bool operator ==(InputControlScheme left, InputControlScheme right) => left.Equals(right);

        public static bool operator !=(InputControlScheme left, InputControlScheme right) => !left.Equals(right);

        public override string ToString()
        {
            var requirements = m_DeviceRequirements ?? Array.Empty<DeviceRequirement>();
            return requirements.Length == 0 ? m_Name : $"{m_Name}({string.Join(",", requirements)})";
        }

        [Serializable]
        public struct DeviceRequirement : IEquatable<DeviceRequirement>
        {
            [SerializeField] internal string m_ControlPath;
            [SerializeField] internal bool m_Optional;
            [SerializeField] internal bool m_Or;

            public string controlPath
            {
                get => m_ControlPath;
                set => m_ControlPath = value;
            }

            public bool isOptional
            {
                get => m_Optional;
                set => m_Optional = value;
            }

            public bool isOR
            {
                get => m_Or;
                set => m_Or = value;
            }

            public bool isAND
            {
                get => !m_Or;
                set => m_Or = !value;
            }

            public bool Equals(DeviceRequirement other) => string.Equals(m_ControlPath, other.m_ControlPath, StringComparison.OrdinalIgnoreCase)
                && m_Optional == other.m_Optional && m_Or == other.m_Or;

            public override bool Equals(object obj) => obj is DeviceRequirement other && Equals(other);

            public override int GetHashCode() => m_ControlPath?.ToLowerInvariant().GetHashCode() ?? 0;

            public override string ToString() => m_Optional ? m_ControlPath + " (Optional)" : m_ControlPath;
        }
    }
}
