/*
 * Base component that lets gameplay request one configured state on one FSM. It registers with
 * that state while enabled, and the state pushes whether it may currently be entered through
 * SetCanBeActivated. That call runs the optional condition check, updates two bool targets,
 * informs subclass hooks, and requests the state at once if a subclass opts into automatic
 * activation. Subclasses call RequestNextState to ask the FSM for the state.
 */
using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Events;
namespace Rentetor.Tools.FSM
{
    public abstract class StateActivator : MonoBehaviour
    {
        [SerializeField] FiniteStateMachine _fsm = default;
        [SerializeField] State _state = default;
        [SerializeField] FsmCondition _condition = default;
        [SerializeField] BoolTarget _canActivateTarget;
        /// <summary>
        /// True whenever activation is not offered; otherwise mirrors the condition check, so it
        /// reads false only while activation is offered but the condition fails.
        /// </summary>
        [SerializeField] BoolTarget _inactiveOrValid;

        protected bool CanActivate => _canActivate;
        private bool _canActivate = false;

        private List<State> GetFsmStates() => _fsm?.States;
        protected bool IsCurrentStateRequestedState() => _fsm.CurrentState == _state;

        protected void Awake()
        {
            // Targets start as can-activate false and inactive-or-valid true until the state
            // pushes a value.
            _canActivateTarget.SafeSetValue(_canActivate);
            _inactiveOrValid.SafeSetValue(true);
            Init();
        }

        protected void OnEnable()
        {
            Register(true);
        }

        protected void OnDisable()
        {
            Register(false);
        }

        protected void OnDestroy()
        {
            Register(false);
            Clear();
        }

        protected void Register(bool toggle)
        {
            if (_state != null)
                _state.RegisterActivator(this, toggle);
        }
        protected virtual void AdditionalRegister(bool toggle) { }

        /// <summary>
        /// An offer of true is narrowed by AdditionalCheckForCanBeActivated. For example, offered
        /// true with an invalid condition gives _canActivate false, _inactiveOrValid false, hooks
        /// receive false and no automatic request is made.
        /// </summary>
        internal void SetCanBeActivated(bool canBeActivated)
        {
            if (canBeActivated)
            {
                canBeActivated = AdditionalCheckForCanBeActivated();
                _inactiveOrValid.SafeSetValue(canBeActivated);
            }
            else
            {
                _inactiveOrValid.SafeSetValue(true);
            }

            _canActivate = canBeActivated;
            _canActivateTarget.SafeSetValue(_canActivate);
            AdditionalRegister(canBeActivated);
            SetCanActivate(canBeActivated);
            if (canBeActivated && TryAutomaticActivation())
            {
                RequestNextState();
            }
        }

        public void RequestNextState()
        {
            // The error is only logged; the FSM is still asked, and its answer goes to
            // AfterActivation.
            if (!_canActivate)
            {
                Debug.LogError($"{name} requested next state but cannot be activated !");
            }
            var success = _fsm.Request(_state);
            AfterActivation(success);
        }

        /// <summary>
        /// Toggling enabled runs OnDisable then OnEnable, so the activator unregisters and
        /// re-registers; if the state allows activation, that pushes false then true, re-running
        /// the condition check.
        /// </summary>
        protected void RefreshActivator()
        {
            if (!enabled)
                return;
            enabled = false;
            enabled = true;
        }

        protected virtual void Init() { }
        protected virtual void Clear() { }
        protected virtual void SetCanActivate(bool toggle) { }

        protected virtual bool TryAutomaticActivation() => false;
        /// <summary>
        /// With no condition set, the check passes.
        /// </summary>
        protected virtual bool AdditionalCheckForCanBeActivated() => _condition == null || _condition.IsValid();
        protected virtual void AfterActivation(bool success) { }
    }
}
