/*
 * Shows a localised text for the tracked action. It looks up the shared InputActionReference held
 * in _valueRef, not the action argument, in the text table, and hands the resulting string handler
 * to the target only when it differs. Action-change and validity notifications are ignored.
 */
using System.Collections.Generic;
using Rentetor.Tools.Localization;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    internal class InputActionTextView : InputActionTarget {

        [SerializeField] private InputActionTextTable          _text;

        [SerializeField] private LocalizeStringValueTarget     _target;

        protected override void UpdateTarget(InputAction action) {
            _valueRef.TryGetSharedValue(out InputActionReference reference);
            _text.TryGetValue(reference, out LocalizedStringHandler stringHandler);
            _target.SafeSetValueIfChange(stringHandler);
        }

        protected override void UpdateTarget(InputAction action, InputActionChange change) { }

        protected override void UpdateTargetOnValidChange(InputAction action) { }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
            base.FillDrivenProperty(tracked);
            // Reports the text target's value reference as driven by this component.
            tracked.Add(_target.GetDrivenPropertySetValueRef());
        }
    }
}
