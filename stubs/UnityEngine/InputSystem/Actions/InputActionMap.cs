// Stand-in for UnityEngine.InputSystem.InputActionMap and IInputActionCollection(2) (Unity's Input System
// package): a named set of actions, enabled together, with a device list and binding mask that limit
// which controls its actions resolve to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        InputBinding? bindingMask { get; set; }

        ReadOnlyArray<InputDevice>? devices { get; set; }

        ReadOnlyArray<InputControlScheme> controlSchemes { get; }

        bool Contains(InputAction action);

        void Enable();

        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        IEnumerable<InputBinding> bindings { get; }

        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);

        int FindBinding(InputBinding mask, out InputAction action);
    }

    [Serializable]
    public sealed class InputActionMap : ICloneable, IInputActionCollection2, IDisposable
    {
        [SerializeField] internal string m_Name;
        [SerializeField] internal string m_Id;
        [SerializeField] internal List<InputAction> m_Actions = new List<InputAction>();

        [NonSerialized] internal InputActionAsset m_Asset;
        [NonSerialized] internal InputDevice[] m_Devices;
        [NonSerialized] internal InputBinding? m_BindingMask;
        [NonSerialized] private Action<InputAction.CallbackContext> _actionTriggered;

        public InputActionMap()
        {
        }

        public InputActionMap(string name)
        {
            m_Name = name;
        }

        public event Action<InputAction.CallbackContext> actionTriggered
        {
            add => _actionTriggered += value;
            remove => _actionTriggered -= value;
        }

        public string name => m_Name;

        public InputActionAsset asset => m_Asset;

        public Guid id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                {
                    m_Id = Guid.NewGuid().ToString();
                }
                return new Guid(m_Id);
            }
        }

        public ReadOnlyArray<InputAction> actions
        {
            get
            {
                EnsureSetup();
                return m_Actions.ToArray();
            }
        }

        public ReadOnlyArray<InputBinding> bindings
        {
            get
            {
                EnsureSetup();
                return m_Actions.SelectMany(a => a.m_Bindings).ToArray();
            }
        }

        IEnumerable<InputBinding> IInputActionCollection2.bindings => bindings;

        public ReadOnlyArray<InputControlScheme> controlSchemes => m_Asset != null ? m_Asset.controlSchemes : new ReadOnlyArray<InputControlScheme>();

        public bool enabled => m_Actions.Any(a => a.m_Enabled);

        public InputBinding? bindingMask
        {
            get => m_BindingMask;
            // Every assignment re-resolves, even when the new mask equals the old one; Unity
            // returns early when the mask is unchanged.
            set
            {
                m_BindingMask = value;
                InputSystem.ReresolveActions(m_Actions);
            }
        }

        public ReadOnlyArray<InputDevice>? devices
        {
            get => m_Devices != null ? new ReadOnlyArray<InputDevice>(m_Devices) : (ReadOnlyArray<InputDevice>?)null;
            set
            {
                m_Devices = value?.ToArray();
                InputSystem.ReresolveActions(m_Actions);
            }
        }

        public InputAction this[string actionNameOrId] => FindAction(actionNameOrId, true);

        public void Enable()
        {
            EnsureSetup();
            var changed = false;
            foreach (var action in m_Actions)
            {
                changed |= action.EnableInternal();
            }
            if (changed)
            {
                InputSystem.NotifyActionChange(this, InputActionChange.ActionMapEnabled);
            }
        }

        public void Disable()
        {
            var changed = false;
            foreach (var action in m_Actions)
            {
                changed |= action.DisableInternal();
            }
            if (changed)
            {
                InputSystem.NotifyActionChange(this, InputActionChange.ActionMapDisabled);
            }
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            EnsureSetup();
            if (!string.IsNullOrEmpty(actionNameOrId))
            {
                var slash = actionNameOrId.IndexOf('/');
                var nameOrId = slash >= 0 && string.Equals(actionNameOrId.Substring(0, slash), m_Name, StringComparison.OrdinalIgnoreCase)
                    ? actionNameOrId.Substring(slash + 1)
                    : actionNameOrId;
                var action = m_Actions.FirstOrDefault(a => string.Equals(a.m_Name, nameOrId, StringComparison.OrdinalIgnoreCase));
                if (action == null && TryParseId(nameOrId, out var id))
                {
                    action = FindAction(id);
                }
                if (action != null)
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in map '{m_Name}'", nameof(actionNameOrId));
            }
            return null;
        }

        public InputAction FindAction(Guid id)
        {
            EnsureSetup();
            return m_Actions.FirstOrDefault(a => a.id == id);
        }

        public int FindBinding(InputBinding mask, out InputAction action)
        {
            EnsureSetup();
            foreach (var candidate in m_Actions)
            {
                for (var i = 0; i < candidate.m_Bindings.Count; i++)
                {
                    if (mask.Matches(candidate.m_Bindings[i]))
                    {
                        action = candidate;
                        return i;
                    }
                }
            }
            action = null;
            return -1;
        }

        public bool Contains(InputAction action) => action != null && action.m_ActionMap == this;

        public IEnumerator<InputAction> GetEnumerator()
        {
            EnsureSetup();
            return ((IEnumerable<InputAction>)m_Actions.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public InputActionMap Clone()
        {
            var clone = new InputActionMap(m_Name);
            foreach (var action in m_Actions)
            {
                var copy = action.Clone();
                copy.m_ActionMap = clone;
                clone.m_Actions.Add(copy);
            }
            return clone;
        }

        object ICloneable.Clone() => Clone();

        public void Dispose()
        {
            foreach (var action in m_Actions)
            {
                action.Dispose();
            }
        }

        public override string ToString() => m_Asset != null ? $"{m_Asset.name}:{m_Name}" : m_Name ?? "<Unnamed Action Map>";

        internal void RaiseActionTriggered(InputAction.CallbackContext context)
        {
            var handlers = _actionTriggered;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<InputAction.CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Points the actions back at this map (serialized copies lose that link).
        internal void EnsureSetup()
        {
            foreach (var action in m_Actions)
            {
                action.m_ActionMap = this;
            }
        }

        internal static bool TryParseId(string text, out Guid id)
        {
            var trimmed = text.Trim();
            if (trimmed.StartsWith("{") && trimmed.EndsWith("}"))
            {
                trimmed = trimmed.Substring(1, trimmed.Length - 2);
            }
            return Guid.TryParse(trimmed, out id);
        }
    }
}
