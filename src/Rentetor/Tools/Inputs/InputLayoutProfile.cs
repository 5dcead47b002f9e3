using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Debug = UnityEngine.Debug;

namespace Rentetor.Tools.Inputs
{
    /// <summary>
    /// Note: This suppose association between scheme and device. Therefore this doesn't make
    /// • Keyboard binding alternative (keyboard left and right)
    /// • OnPadLayout or XboxLayout
    /// unless each has their own control scheme
    /// </summary>
    [CreateAssetMenu(fileName = "InputLayoutProfile.inputLayout.asset", menuName = "Rentetor/InputLayoutProfile")]
    public class InputLayoutProfile : RentetorScriptableObject
    {
        #region Serialized Fields
        [SerializeField] [ListDrawerSettings(DefaultExpandedState = true, Expanded = true)]
        private List<SInputBindingOverride> _bindings;
        
        [SerializeField] private InputActionAsset _actions;

        /// <summary>
        /// path used to select the control scheme.
        /// Should contain the word 'scheme'                (Example: "<Gamepad>{OnPad}/scheme")
        /// </summary>
        [InputControl]
        [SerializeField]
        private string _bindingMatch = String.Empty;

        /// <summary>
        /// path used to override the control scheme.
        /// Should NOT contain the word 'scheme'            (Example: "<Gamepad>{XboxAlternativeForOnPadLayout}")
        /// </summary>
        [InputControl]
        [SerializeField]
        private string _bindingOverride = String.Empty;
        #endregion
        #region Public Methods
        /// <summary>
        /// Bind a layout on the device.
        /// </summary>
        public void Apply()
        {
            ToggleProfile(true);
        }
        
        /// <summary>
        /// Free the device and cancel any layout registered
        /// </summary>
        public void Clear()
        {
            ToggleProfile(false);
        }

        /// <summary>
        /// Bindings that can't be found by id are skipped silently; clearing removes any override
        /// at that index, not just one applied here.
        /// </summary>
        public void ToggleProfile(bool toggle)
        {
            foreach (var bindingOverride in _bindings)
            {
                if (TryGetBinding(bindingOverride.id, out var action, out var index, out var binding))
                {
                    if (toggle)
                    {
                        action.ApplyBindingOverride(index, bindingOverride.path);
                    }
                    else
                    {
                        action.RemoveBindingOverride(index);
                    }
                }
            }
        }

        private bool TryGetBinding(string id, out InputAction action, out int index, out InputBinding binding)
        {
            // The id must be a valid GUID string; otherwise the binding is skipped.
            if (!Guid.TryParse(id, out var guid))
            {
                action = null;
                index = -1;
                binding = default;
                return false;
            }
            binding = new InputBinding { id = guid };
            // The lookup matches on the id only, since that is the only field set.
            index = _actions.FindBinding(binding, out action);
            if (action is null || index < 0)
            {
                return false;
            }
            
            // Replaces the search pattern with the binding actually stored on the action.
            binding = action.bindings[index];
            return true;

        }
        #endregion

        private void CustomAddFunction()
        {
        }

        private void OnBeginListElementGUI(int index)
        {
        }

#region UnderEditor
        [Serializable]
        public struct SInputBindingOverride
        {
            public string id;
            
            [InputControl]
            public string path;
            
        }
        #endregion
    }
}
