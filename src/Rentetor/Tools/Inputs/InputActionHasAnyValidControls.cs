/*
 * Keeps a bool target equal to whether the action has any valid control. It refreshes when the
 * action's bound controls change and when ActionConflictResolver reports a validity change.
 */
using Rentetor.Attributes;
using Rentetor.Tools.ValueTarget;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;

namespace Rentetor.Tools.Inputs
{
    internal class InputActionHasAnyValidControls : InputActionTarget
    {
        [SerializeField]
        private BoolTarget _hasAnyValidControl;

        /// <summary>
        /// Writes the target only when the value differs from the current one.
        /// </summary>
        protected override void UpdateTarget(InputAction action)
            => _hasAnyValidControl.SafeSetValueIfChange(action.SafeHasAnyValidControl());


        protected override void UpdateTarget(InputAction action, InputActionChange change)
        {
            // Only a rebinding can change which controls exist, so started, performed and other
            // changes are ignored.
            if (change != InputActionChange.BoundControlsChanged) return;
            UpdateTarget(action);
        }

        protected override void UpdateTargetOnValidChange(InputAction action)
        {
            // A validity change can arrive with no action assigned; that case is skipped.
            if (action == null) return;

            UpdateTarget(action);
        }

        public override void FillDrivenProperty(HashSet<Rentetor.Tools.PropertyDriver.SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_hasAnyValidControl.GetDrivenPropertySetValue());
        }
    }

}
