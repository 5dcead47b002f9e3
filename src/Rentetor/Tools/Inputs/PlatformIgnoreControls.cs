/*
 * While enabled, registers itself with ActionConflictResolver; it accepts every action, but on any
 * platform listed in _platforms it rejects controls that _ignoredControls has a binding for, and
 * it never offers a replacement action.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    public class PlatformIgnoreControls : MonoBehaviour, IActionConflictResolver
    {
        [SerializeField]
        private List<RuntimePlatform> _platforms;
        [SerializeField]
        private InputAction _ignoredControls;

        private void OnEnable()
        {
            ActionConflictResolver.AddResolver(this);
        }
        
        private void OnDisable()
        {
            ActionConflictResolver.RemoveResolver(this);
        }

        public bool IsValid(InputAction action)
        {
            return true;
        }

        public bool IsControlValid(InputAction action, InputControl control)
        {
            return IsControlValid(control);
        }

        public bool TryGetValidAction(InputControl control, out InputAction action)
        {
            //we don't need to get a particular action from the conflicting control (no bumper action will lead to our Escape ignored)
            action = null;
            return false;
        }
        
        /// <summary>
        /// Off the listed platforms every control passes. On a listed platform, a control that
        /// _ignoredControls binds gets a non-null binding back and is rejected, and any other
        /// control passes.
        /// </summary>
        private bool IsControlValid(InputControl inputControl)
        {
            //irrelevant platform
            if (!_platforms.Contains(SafeEditorUtility.GetTargetPlatform()))
                return true;

            return _ignoredControls.GetBindingForControl(inputControl) == null;
        }
    }
}
