// Stand-in for UnityEngine.InputSystem.InputActionAsset (Unity's Input System package): action maps and
// control schemes in one asset, found by name or id ("Map/Action"), enabled together.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Holds serialized lists of action maps and control schemes, and finds them by name, by a
    /// "Map/Action" path or by Guid, matching names without regard to case. Map and action lookups
    /// and enumeration first call EnsureSetup, which points each map back at this asset and sets
    /// that map up, so Contains can compare a map's owner with this asset. Setting bindingMask or
    /// devices stores the value and asks InputSystem to re-resolve the actions of every map. Enable
    /// and Disable pass on to each map, and enabled is true when any map is enabled.
    /// </summary>
    public class InputActionAsset : ScriptableObject, IInputActionCollection2
    {
        [SerializeField] internal List<InputActionMap> m_ActionMaps = new List<InputActionMap>();
        [SerializeField] internal List<InputControlScheme> m_ControlSchemes = new List<InputControlScheme>();

        [NonSerialized] internal InputDevice[] m_Devices;
        [NonSerialized] internal InputBinding? m_BindingMask;

        public ReadOnlyArray<InputActionMap> actionMaps
        {
            get
            {
                EnsureSetup();
                return m_ActionMaps.ToArray();
            }
        }

        public ReadOnlyArray<InputControlScheme> controlSchemes => m_ControlSchemes.ToArray();

        public IEnumerable<InputBinding> bindings
        {
            get
            {
                EnsureSetup();
                return m_ActionMaps.SelectMany(m => m.bindings).ToArray();
            }
        }

        public bool enabled => m_ActionMaps.Any(m => m.enabled);

        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            set
            {
                m_BindingMask = value;
                InputSystem.ReresolveActions(AllActions());
            }
        }

        public ReadOnlyArray<InputDevice>? devices
        {
            get => m_Devices != null ? new ReadOnlyArray<InputDevice>(m_Devices) : (ReadOnlyArray<InputDevice>?)null;
            set
            {
                m_Devices = value?.ToArray();
                InputSystem.ReresolveActions(AllActions());
            }
        }

        public InputAction this[string actionNameOrId]
        {
            get
            {
                var action = FindAction(actionNameOrId);
                if (action == null)
                {
                    throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in '{this}'");
                }
                return action;
            }
        }

        public void Enable()
        {
            foreach (var map in actionMaps)
            {
                map.Enable();
            }
        }

        public void Disable()
        {
            foreach (var map in actionMaps)
            {
                map.Disable();
            }
        }

        // "Map/Action", an action name searched in every map, or an action id.
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            EnsureSetup();
            InputAction action = null;
            if (!string.IsNullOrEmpty(actionNameOrId))
            {
                var slash = actionNameOrId.IndexOf('/');
                if (slash >= 0)
                {
                    var map = FindActionMap(actionNameOrId.Substring(0, slash));
                    action = map?.FindAction(actionNameOrId.Substring(slash + 1));
                }
                if (action == null)
                {
                    foreach (var map in m_ActionMaps)
                    {
                        action = map.m_Actions.FirstOrDefault(a => string.Equals(a.m_Name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
                        if (action != null)
                        {
                            break;
                        }
                    }
                }
                if (action == null && InputActionMap.TryParseId(actionNameOrId, out var id))
                {
                    action = FindAction(id);
                }
            }
            if (action == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            }
            return action;
        }

        public InputAction FindAction(Guid id)
        {
            EnsureSetup();
            foreach (var map in m_ActionMaps)
            {
                var action = map.FindAction(id);
                if (action != null)
                {
                    return action;
                }
            }
            return null;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            EnsureSetup();
            InputActionMap map = null;
            if (!string.IsNullOrEmpty(nameOrId))
            {
                map = m_ActionMaps.FirstOrDefault(m => string.Equals(m.m_Name, nameOrId, StringComparison.OrdinalIgnoreCase));
                if (map == null && InputActionMap.TryParseId(nameOrId, out var id))
                {
                    map = FindActionMap(id);
                }
            }
            if (map == null && throwIfNotFound)
            {
                throw new ArgumentException($"No action map '{nameOrId}' in '{this}'", nameof(nameOrId));
            }
            return map;
        }

        public InputActionMap FindActionMap(Guid id)
        {
            EnsureSetup();
            return m_ActionMaps.FirstOrDefault(m => m.id == id);
        }

        public InputControlScheme? FindControlScheme(string name)
        {
            var index = FindControlSchemeIndex(name);
            return index >= 0 ? m_ControlSchemes[index] : (InputControlScheme?)null;
        }

        public int FindControlSchemeIndex(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }
            return m_ControlSchemes.FindIndex(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            EnsureSetup();
            foreach (var map in m_ActionMaps)
            {
                var index = map.FindBinding(mask, out action);
                if (index >= 0)
                {
                    return index;
                }
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => action?.m_ActionMap != null && action.m_ActionMap.m_Asset == this;

        public IEnumerator<InputAction> GetEnumerator() => ((IEnumerable<InputAction>)AllActions().ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => name;

        internal IEnumerable<InputAction> AllActions()
        {
            EnsureSetup();
            return m_ActionMaps.SelectMany(m => m.m_Actions);
        }

        internal void EnsureSetup()
        {
            foreach (var map in m_ActionMaps)
            {
                map.m_Asset = this;
                map.EnsureSetup();
            }
        }
    }
}
