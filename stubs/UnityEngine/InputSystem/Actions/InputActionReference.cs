// Stand-in for UnityEngine.InputSystem.InputActionReference and InputActionProperty (Unity's Input System
// package): an asset pointing at one action (by asset and action id), and a field holding either an
// action or a reference.
using System;

namespace UnityEngine.InputSystem
{
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] internal InputActionAsset m_Asset;
        [SerializeField] internal string m_ActionId;
        [NonSerialized] private InputAction _action;

        public InputActionAsset asset => m_Asset;

        public InputAction action
        {
            get
            {
                if (_action == null && m_Asset != null && !string.IsNullOrEmpty(m_ActionId))
                {
                    _action = m_Asset.FindAction(new Guid(m_ActionId));
                }
                return _action;
            }
        }

        public void Set(InputAction action)
        {
            _action = action;
            if (action == null)
            {
                m_Asset = null;
                m_ActionId = null;
                return;
            }
            // An action that has no map or asset is accepted here and stored with a null asset;
            // Unity throws InvalidOperationException unless the action belongs to a map inside an
            // asset.
            m_Asset = action.actionMap?.asset;
            m_ActionId = action.id.ToString();
        }

        public void Set(InputActionAsset asset, string mapName, string actionName)
        {
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }
            var map = asset.FindActionMap(mapName, true);
            Set(map.FindAction(actionName, true));
        }

        public static InputActionReference Create(InputAction action)
        {
            if (action == null)
            {
                return null;
            }
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            reference.name = action.actionMap != null ? $"{action.actionMap.name}/{action.name}" : action.name;
            return reference;
        }

        public InputAction ToInputAction() => action;

        public override string ToString()
        {
            var target = action;
            if (target == null)
            {
                return base.ToString();
            }
            return m_Asset != null ? $"{m_Asset.name}:{target.actionMap?.name}/{target.name}" : target.ToString();
        }

        public static implicit operator InputAction(InputActionReference reference) => reference?.action;
    }

    [Serializable]
    public struct InputActionProperty : IEquatable<InputActionProperty>
    {
        [SerializeField] private bool m_UseReference;
        [SerializeField] private InputAction m_Action;
        [SerializeField] private InputActionReference m_Reference;

        public InputActionProperty(InputAction action)
        {
            m_UseReference = false;
            m_Action = action;
            m_Reference = null;
        }

        public InputActionProperty(InputActionReference reference)
        {
            m_UseReference = true;
            m_Action = null;
            m_Reference = reference;
        }

        public InputAction action => m_UseReference ? (m_Reference != null ? m_Reference.action : null) : m_Action;

        public InputActionReference reference => m_UseReference ? m_Reference : null;

        public bool Equals(InputActionProperty other) => m_UseReference == other.m_UseReference && m_Action == other.m_Action && m_Reference == other.m_Reference;

        public override bool Equals(object obj) => obj is InputActionProperty other && Equals(other);

        public override int GetHashCode() => action?.GetHashCode() ?? 0;

        public static bool operator ==(InputActionProperty left, InputActionProperty right) => left.Equals(right);

        public static bool operator !=(InputActionProperty left, InputActionProperty right) => !left.Equals(right);
    }
}
