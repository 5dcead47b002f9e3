/*
 * Requests the next state when the bound input action is performed, provided the activator can
 * activate and all listed conditions pass. It points the input target at the action while
 * registered and clears it on unregister.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Inputs;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// Activate state on <see cref="InputAction"/> perform.
    /// The state action will be performed outside of the FSM
    /// </summary>
    [AddComponentMenu("Rentetor/FSM/"+nameof(InputActionStateActivator))]
    public class InputActionStateActivator : StateActivator
    {
        #region Fields

        [SerializeField] private InputActionValueRef _action;
        [SerializeField] private List<FsmCondition> _conditions;
        [SerializeField] private InputActionTarget _target;
        
        private Action<InputAction> OnPerformActionCallback => _onPerformActionCallback ??= OnPerformAction;

        private Action<InputAction> _onPerformActionCallback;

        #endregion

        protected override void AdditionalRegister(bool toggle)
        {
            base.AdditionalRegister(toggle);
            _action.SafeRegisterPerform(OnPerformActionCallback, toggle);
            // Passes null on unregister, so the target no longer points at this action.
            _target.SafeSetValueRef(toggle ? _action : null);
        }

        private void OnPerformAction(InputAction action)
        {
            if (!CanActivate || !IsValid())
                return;
            RequestNextState();
        }

        /// <summary>
        /// Every condition must pass; an empty or null list counts as passing, and evaluation stops
        /// at the first failure.
        /// </summary>
        private bool IsValid()
        {
            if (_conditions.IsNullOrEmpty())
                return true;
            foreach (var condition in _conditions)
            {
                if (!condition.IsValid())
                    return false;
            }
            return true;
        }
    }
}
