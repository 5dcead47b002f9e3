/*
 * While enabled for a context, pushes a configured input action as that context's override for the
 * UI input field given by Field, and pops it when disabled. The action is wrapped in an
 * InputActionReference that is created on first use, retargeted afterwards and destroyed with the
 * component.
 */
using System;
using Rentetor.Tools.Inputs;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using Values;
using Field = UnityEngine.InputSystem.UI.InputSystemUIFields.Field;

namespace Rentetor.Tools.Navigation
{
    public abstract class ANavigableOverrideInput : ANavigableListener
    {
        [FormerlySerializedAs("_overrideSubmit"), SerializeField] InputActionValueRef _overrideInput;
        [FormerlySerializedAs("_overrideSubmit"), SerializeField] InputActionTarget _overrideTarget;

        private InputActionReference _reference;
        private Action<InputAction> _onPerformCallback;
        protected abstract Field Field { get; }

        /// <summary>
        /// Cached so registering and unregistering use the same delegate.
        /// </summary>
        private Action<InputAction> OnPerformCallback => _onPerformCallback ??= OnPerform;

        private void OnPerform(InputAction action) {}

        protected override void OnListenerEnable(NavigationContext context)
        {
            if (context is null)
                return;

            // Points the target at the input, then creates or retargets the reference before
            // pushing it as the override.
            _overrideTarget.SafeSetValueRef(_overrideInput);
            var action = _overrideInput.SafeGetOrDefault();
            if (_reference.IsNull())
                _reference = InputActionReference.Create(action);
            else _reference.Set(action);

            _overrideInput.SafeRegisterPerform(OnPerformCallback, true);
            context.InputOverridePush(Field, _reference);
        }

        protected override void OnListenerDisable(NavigationContext context)
        {
            // OnEnable passes the current Context, which may be null, so null is skipped.
            if (context is null)
                return;

            _overrideTarget.SafeSetValueRef(null);

            // Mirrors OnListenerEnable: the override is popped with the same reference and the
            // perform callback unregistered.
            context.InputOverridePop(Field, _reference);
            _overrideInput.SafeRegisterPerform(OnPerformCallback, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _reference.SafeDestroy();
            _reference = null;
        }
    }
}
