/*
 * Fans the tracked action out to a list of other InputActionTargets. Each refresh copies this
 * component's _valueRef into every listed target, and the driven-property report adds each
 * target's set-value property. Action-change and validity notifications are ignored here and left
 * to the listed targets.
 */
using System.Collections.Generic;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    public class InputActionTargetList : InputActionTarget {
        [SerializeField] private List<InputActionTarget> _targets;

        public void SetTargets(List<InputActionTarget> targets) {
            // An identical list in the same order is skipped; otherwise the list is synchronised
            // and the current reference pushed again.
            if (_targets.IdenticalInOrder(targets))
                return;

            _targets = _targets.Synchronize(targets);
            OnValueChanged();
        }

        protected override void UpdateTarget(InputAction value) {
            if (_targets.IsNullOrEmpty())
                return;
            foreach (InputActionTarget target in _targets) {
                target.SafeSetValueRef(_valueRef);
            }
        }
        
        protected override void UpdateTarget(InputAction action, InputActionChange change) { }

        protected override void UpdateTargetOnValidChange(InputAction action) { }

        public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
            base.FillDrivenProperty(tracked);
            if (_targets.IsNullOrEmpty())
                return;
            
            foreach (InputActionTarget target in _targets) {
                tracked.Add(target.GetDrivenPropertySetValue());
            }
        }
    }
}
