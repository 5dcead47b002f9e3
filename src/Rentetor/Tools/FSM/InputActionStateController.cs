/*
 * State controller that tries to request the next state whenever the bound input action is
 * performed and all listed conditions pass. Unlike InputActionStateActivator it has no CanActivate
 * check of its own and leaves the state decision to TryRequestNextState. Its activation hooks are
 * overridden to do nothing.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Inputs;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/" + nameof(InputActionStateController))]
    public class InputActionStateController : StateController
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
            if (!IsValid())
                return;
            TryRequestNextState();
        }

        /// <summary>
        /// All conditions must pass; an empty or null list passes, and evaluation stops at the
        /// first false.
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

        /// <summary>
        /// Overridden as empty, so these base hooks do nothing for this controller.
        /// </summary>
        protected override void Activate()
        {
        }

        protected override void Deactivate()
        {
        }

        protected override void CleanUp()
        {
        }
    }
}
