/*
 * Feeds a helper display: it passes this component's action reference on to another
 * InputActionTarget, writes a fixed label to a string target, and sets a bool saying whether the
 * action is usable. It refreshes on enable or disable changes for the action or its map, and on
 * rebinding.
 */
using Rentetor.Attributes;
using Rentetor.Tools.ValueTarget;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

namespace Rentetor.Tools.Inputs
{
    internal class InputActionHelperDisplay : InputActionTarget
    {
        [SerializeField]
        private InputActionTarget _target;
        [SerializeField]
        private string _actionDisplay;

        [SerializeField]
        private BoolTarget _actionEnable;
        [SerializeField]
        private StringTarget _stringDisplay;

        protected override void UpdateTarget(UnityEngine.InputSystem.InputAction action)
        {
            // Forwards the inherited _valueRef, so the other target follows the same action as
            // this one.
            _target.SafeSetValueRef(_valueRef);
            _stringDisplay.SafeSetValue(_actionDisplay);
            // Outside play mode the display is always enabled so it can be previewed in the
            // editor; in play mode the action must be enabled and have a valid control.
            _actionEnable.SafeSetValue(!Application.isPlaying
                || (action.SafeIsEnabled() && action.SafeHasAnyValidControl()));
        }

        protected override void UpdateTarget(UnityEngine.InputSystem.InputAction action, UnityEngine.InputSystem.InputActionChange change)
        {
            // Relies on the InputActionChange declaration order: the action and map enable and
            // disable values come at or before ActionMapDisabled, so those pass. Started,
            // performed, canceled and BoundControlsAboutToChange are filtered out, while
            // BoundControlsChanged is let through explicitly.
            if (change > UnityEngine.InputSystem.InputActionChange.ActionMapDisabled
                && change != UnityEngine.InputSystem.InputActionChange.BoundControlsChanged) return;
            UpdateTarget(action);
        }

        public override void FillDrivenProperty(HashSet<Rentetor.Tools.PropertyDriver.SDrivenProperty> tracked)
        {
            base.FillDrivenProperty(tracked);
            tracked.Add(_target.GetDrivenPropertySetValueRef());
            tracked.Add(_actionEnable.GetDrivenPropertySetValue());
            tracked.Add(_stringDisplay.GetDrivenPropertySetValue());
        }
    }
}
