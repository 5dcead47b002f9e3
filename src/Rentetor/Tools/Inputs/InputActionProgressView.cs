/*
 * Mirrors an input action that carries a hold interaction into four bool targets and one float
 * target: whether a hold exists, whether it is progressing, performed or cancelled, and how far
 * the hold has run. Each full refresh reads per-frame flags from the action. In play mode, when
 * the action is enabled, it also subscribes to the action's started, performed and canceled
 * events. A valid start hooks OnInputUpdate to InputSystem.onAfterUpdate, so progress is rewritten
 * after every input update. That hook stays until the same control performs or cancels, or until
 * the action is unregistered. _registered and _activeControl hold the state these callbacks share.
 */
using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs {
    public class InputActionProgressView : InputActionTarget {
        /// <summary>
        /// Matched as a case-insensitive substring of the interaction strings, so any interaction
        /// text containing "hold", with or without parameters, counts.
        /// </summary>
        public const string Hold = "hold";
        public const StringComparison HoldCompare = StringComparison.InvariantCultureIgnoreCase;

        [SerializeField] private BoolTarget  _hasProgressInteraction;
        [SerializeField] private BoolTarget  _isProgressing;
        [SerializeField] private BoolTarget  _isCancelled;
        [SerializeField] private BoolTarget  _isPerformed;
        [SerializeField] private FloatTarget _progress;

        /// <summary>
        /// Action whose events this component is subscribed to; null while nothing is registered.
        /// </summary>
        private InputAction  _registered;
        /// <summary>
        /// Control that started the current hold; while it is non-null, OnInputUpdate is attached
        /// to onAfterUpdate.
        /// </summary>
        private InputControl _activeControl;

        protected override void UpdateTarget(InputAction action) {
            bool hasActionWithProgressInteraction = TryGetHoldControl(action, out InputControl _, out InputBinding __);
            _hasProgressInteraction.SafeSetValue(hasActionWithProgressInteraction);
            
            // Subscribes only in play mode, with an enabled action that has a hold interaction; in
            // every other case Register drops any existing subscription.
            bool register = hasActionWithProgressInteraction && SafeEditorUtility.IsPlaying && IsActive() && action.SafeIsEnabled();
            Register(action, ref _registered, register);

            bool isAction        = action != null;
            bool isPerformed     = isAction && action.WasPerformedThisFrame();
            // A release in the same frame as a perform is not reported as a cancel, so performed
            // and cancelled are never both true here.
            bool isCancelled     = isAction && !isPerformed && action.WasReleasedThisFrame();
            bool isProgressing   = isAction && action.phase == InputActionPhase.Started;
            // Performed forces 1, a started hold reports the elapsed fraction of its timeout, and
            // anything else gives 0; a 2 s hold held for 0.5 s would give 0.25.
            float progress = isPerformed ? 1 : isProgressing ? action.GetTimeoutCompletionPercentage() : 0;
            
            _isProgressing.SafeSetValue(isProgressing);
            _isPerformed.SafeSetValue(isPerformed);
            _isCancelled.SafeSetValue(isCancelled);
            _progress.SafeSetValue(progress);
        }

        /// <summary>
        /// Only enable, disable and bound-control changes trigger a full refresh; started,
        /// performed and canceled notifications are left to the subscribed callbacks.
        /// </summary>
        protected override void UpdateTarget(InputAction action, InputActionChange change) {
            switch (change) {
                case InputActionChange.ActionEnabled:
                case InputActionChange.ActionDisabled:
                case InputActionChange.ActionMapEnabled:
                case InputActionChange.ActionMapDisabled:
                case InputActionChange.BoundControlsChanged:
                    UpdateTarget(action);
                    break;
            }
        }

        /// <summary>
        /// Empty so validity changes do not refresh this view.
        /// </summary>
        protected override void UpdateTargetOnValidChange(InputAction action) { }

        /// <summary>
        /// Returns true with the first valid control whose binding has a hold, or any valid bound
        /// control when the action itself declares one. Returns false for a null action or one
        /// without controls, even if the action declares a hold.
        /// </summary>
        private static bool TryGetHoldControl(InputAction inputAction, out InputControl control, out InputBinding binding) {
            control = null;
            binding = default;
            if (inputAction == null || inputAction.controls.IsNullOrEmpty())
                return false;

            bool actionWithHold = ContainsInteraction(inputAction.interactions);
            foreach (InputControl inputActionControl in inputAction.controls) {
                if (inputAction.SafeIsControlValid(inputActionControl) && inputAction.TryGetBindingForControl(inputActionControl, out binding, out _)) {
                    if (actionWithHold || ContainsInteraction(binding.effectiveInteractions)) {
                        control = inputActionControl;
                        return true;
                    }
                }
            }
            // An action-level hold with no valid bound control still yields true, but with a null
            // control.
            return actionWithHold;
        }

        private static bool ContainsInteraction(string interactions) {
            return interactions?.Contains(Hold, HoldCompare) ?? false;
        }

        /// <summary>
        /// Keeps at most one action subscribed: false drops and clears it, the same action is a
        /// no-op so handlers are not added twice, and a different action is swapped in.
        /// </summary>
        private void Register(InputAction action, ref InputAction registered, bool toggle) {
            if (!toggle) {
                Register(registered, false);
                registered = null;
                return;
            }

            if (action == registered)
                return;
            
            Register(registered, false);
            registered = action;
            Register(registered, true);
        }

        /// <summary>
        /// Unsubscribing also detaches the per-update poll and forgets the active control, so a
        /// hold in progress stops updating progress once its action is dropped.
        /// </summary>
        private void Register(InputAction action, bool toggle) {
            if (action == null)
                return;
            
            if (toggle) {
                action.started += OnInputStarted;
                action.performed += OnInputPerformed;
                action.canceled += OnInputCanceled;
            } else {
                action.started -= OnInputStarted;
                action.performed -= OnInputPerformed;
                action.canceled -= OnInputCanceled;
                InputSystem.onAfterUpdate -= OnInputUpdate;
                _activeControl = null;
            }
        }

        /// <summary>
        /// Runs after each input system update while a hold is active; reports 0 when no action is
        /// registered.
        /// </summary>
        private void OnInputUpdate() {
            if (_registered != null) {
                _progress.SafeSetValue(_registered.GetTimeoutCompletionPercentage());
            } else {
                _progress.SafeSetValue(0);
            }
        }

        private void OnInputPerformed(InputAction.CallbackContext ctx) {
            // Only the control that began the hold may end it; performs from other controls are
            // ignored and polling continues.
            if (!TryReleaseControl(ctx.control))
                return;

            UpdateState(ctx);
        }

        private void OnInputStarted(InputAction.CallbackContext ctx) {
            if (!ctx.action.SafeIsControlValid(ctx.control))
                return;

            // Only the first start attaches the poll; a later start while a control is active just
            // replaces the active control.
            if (_activeControl == null)
                InputSystem.onAfterUpdate += OnInputUpdate;

            _activeControl = ctx.control;
            UpdateState(ctx);
        }

        private void OnInputCanceled(InputAction.CallbackContext ctx) {
            // Same rule as for performs: a cancel from a control other than the active one leaves
            // the hold running.
            if (!TryReleaseControl(ctx.control))
                return;
            
            UpdateState(ctx);
        }

        private bool TryReleaseControl(InputControl control) {
            // Also false when no hold was started, because _activeControl is null while the
            // incoming control is not.
            if (_activeControl != control)
                return false;
            
            InputSystem.onAfterUpdate -= OnInputUpdate;
            _activeControl = null;
            return true;
        }

        private void UpdateState(InputAction.CallbackContext obj) {
            // Takes the flags from the callback context rather than per-frame queries, since
            // callbacks can arrive outside the frame the queries describe.
            _isProgressing.SafeSetValue(obj.phase == InputActionPhase.Started);
            _isPerformed.SafeSetValue(obj.performed);
            _isCancelled.SafeSetValue(obj.canceled);
            _progress.SafeSetValue(obj.action.GetTimeoutCompletionPercentage());
        }
    }
}
