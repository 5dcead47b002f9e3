/*
 * Trigger that resets a list of references when the tracked action performs. Start and cancel do
 * nothing. The component listens for changes on the references and registers the action only while
 * at least one of them holds a value, so input is not consumed when there is nothing to reset.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.GUI;
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    internal class InputActionTargetResetReferences : InputActionTargetTrigger {
        [SerializeField] private List<Reference> _references;
        
        private Action   _onReferenceChangeCallback;
        private List<Reference> _registered;
        
        private Action OnReferenceChangeCallback => _onReferenceChangeCallback ?? (_onReferenceChangeCallback = OnReferenceChange);

        protected override void OnInputStarted(InputAction.CallbackContext ctx) { }

        protected override void OnInputCancelled(InputAction.CallbackContext ctx) { }

        protected override void OnInputPerformed(InputAction action) {
            // Listeners are removed around the reset so the resets do not call back into
            // OnReferenceChange. Afterwards listening resumes, and the action stays registered
            // only if a reference still holds a value.
            _references.Listen(ref _registered, OnReferenceChangeCallback, false);
            ResetReferences();
            _references.Listen(ref _registered, OnReferenceChangeCallback, isActiveAndEnabled);
            RegisterAction(isActiveAndEnabled && HasAnyReference());
        }

        protected override void AdditionalRegister(bool toggle) {
            base.AdditionalRegister(toggle);
            _references.Listen(ref _registered, OnReferenceChangeCallback, toggle);
            // On enable, the action is registered only when some reference holds a value; on
            // disable both the listeners and the action are dropped.
            RegisterAction(toggle && HasAnyReference());
        }

        private void ResetReferences() {
            foreach (Reference reference in _references) {
                reference.Safe().Reset();
            }
        }
        
        private void OnListChange() {
            _references.Listen(ref _registered, OnReferenceChangeCallback, isActiveAndEnabled);
        }

        private void OnReferenceChange() {
            // Registration follows the references: it turns on once any of them gains a value and
            // off when none has one.
            RegisterAction(HasAnyReference());
        }

        private bool HasAnyReference() {
            // False for a null or empty list; null entries are skipped.
            if (_references.IsNullOrEmpty())
                return false;

            foreach (Reference reference in _references) {
                if (reference.IsNull())
                    continue;
                
                if (reference.HasValue)
                    return true;
            }
            return false;
        }
    }
}
