/*
 * Base for components that react when the tracked action starts, performs or cancels. UpdateTarget
 * subscribes while the component is active and enabled and the action is non-null, and
 * unsubscribes otherwise. Disabling always unsubscribes, and subclasses gate registration further
 * through RegisterAction(bool). Performs arrive through SafeRegisterPerform on the value
 * reference. Starts and cancels come straight from the action's events and pass only when
 * SafeIsActiveControlValid holds. With SelfEnable set, unsubscribing leaves the action enabled
 * only while other perform listeners remain.
 */
using System;
using Rentetor.Tools.Extensions;
using Rentetor.Tools.ValueTarget;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.Inputs
{
    internal abstract class InputActionTargetTrigger : InputActionTarget {
        
        [NonSerialized]  private InputAction   _registeredAction;
        private Action<InputAction> _onPerformActionCallback;

        protected abstract void OnInputStarted(InputAction.CallbackContext ctx);
        
        protected abstract void OnInputPerformed(InputAction action);
        
        protected abstract void OnInputCancelled(InputAction.CallbackContext ctx);
        
        private Action<InputAction> OnPerformActionCallback => _onPerformActionCallback ?? (_onPerformActionCallback = OnPerformAction);

        /// <summary>
        /// Returns the action now subscribed, or null after turning registration off.
        /// </summary>
        protected InputAction RegisterAction(bool toggle) {
            RegisterAction(ref _registeredAction, toggle);
            return _registeredAction;
        }
        
        protected override void AdditionalRegister(bool toggle) {
            base.AdditionalRegister(toggle);
            // Registering on enable is left to UpdateTarget, which OnEnable calls first, and to
            // subclasses.
            if (toggle)
                return;

            RegisterAction(false);
        }

        protected override void UpdateTarget(InputAction action) {
            RegisterAction(ref _registeredAction, isActiveAndEnabled && action != null);
        }
        
        protected override void UpdateTarget(InputAction action, InputActionChange change) { }

        protected override void UpdateTargetOnValidChange(InputAction action) { }

        /// <summary>
        /// Off drops the current subscription; on with the same action does nothing, and otherwise
        /// the old action is released before the new one is subscribed.
        /// </summary>
        private void RegisterAction(ref InputAction registered, bool toggle) {
            if (!toggle) {
                if (registered != null) {
                    registered.SafeRegisterPerform(OnPerformActionCallback, false);
                    registered.started -= InputActionStarted;
                    registered.canceled -= InputActionCancelled;
                    // With SelfEnable, the action is enabled only if some other perform listener
                    // is still attached.
                    if (_valueRef.SelfEnable) {
                        bool hasPerformStateListeners = registered.SafeHasAnyPerformListeners();
                        registered.SafeSetEnable(hasPerformStateListeners);
                    }
                    registered = null;
                }
                return;
            }
        
            InputAction action = _valueRef.SafeGetOrDefault();
            if (registered.SafeEquals(action))
                return;
        
            if (registered != null) {
                registered.SafeRegisterPerform(OnPerformActionCallback, false);
                registered.started -= InputActionStarted;
                registered.canceled -= InputActionCancelled;
                registered = null;
            }
        
            registered = action;
            registered.started += InputActionStarted;
            registered.canceled += InputActionCancelled;
            // Performs are subscribed through the value reference, while starts and cancels are
            // subscribed on the action itself.
            _valueRef.SafeRegisterPerform(OnPerformActionCallback, true);
        }

        private void InputActionStarted(InputAction.CallbackContext ctx) {
            if (!ctx.action.SafeIsActiveControlValid())
                return;
            
            OnInputStarted(ctx);
        }
        
        private void OnPerformAction(InputAction action) {
            OnInputPerformed(action);
        }

        private void InputActionCancelled(InputAction.CallbackContext ctx) {
            if (!ctx.action.SafeIsActiveControlValid())
                return;
            
            OnInputCancelled(ctx);
        }
    }
}
