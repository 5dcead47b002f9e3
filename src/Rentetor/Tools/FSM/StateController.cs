/*
 * Base component whose behaviour follows one state. It is registered with the state from Awake to
 * OnDestroy; when the state activates it is enabled and Activate runs, when it deactivates it is
 * disabled and Deactivate runs, and Prepare and CleanUp are forwarded as well. Because the state
 * toggles enabled, Update and so UpdateController run only while the state is active, and are
 * skipped while the FSM is paused. Subclasses move the FSM on with TryRequestNextState or the
 * cached request delegates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
namespace Rentetor.Tools.FSM
{
    public abstract class StateController : MonoBehaviour
    {
        [SerializeField] private FiniteStateMachine _fsm = default;
        [SerializeField] private State _state = default;
        /// <summary>
        /// For a sub-state-machine state, a controller with this set is activated when the sub FSM
        /// starts; others wait until it exits.
        /// </summary>
        [SerializeField] bool _activateDuringSubFSM = default;
        [SerializeField] private State _nextState = default;

        /// <summary>
        /// Cached so each read returns the same delegate instance; the request result is discarded.
        /// </summary>
        protected UnityAction RequestNextStateUAction => _requestNextStateUAction ??= () => { TryRequestNextState(); };
        protected System.Action RequestNextStateAction => _requestNextStateAction ??= () => { TryRequestNextState(); };

        private bool IsSubStateMachine => _state.IsNotNull() && _state.Is(EStateType.SubStateMachine);
        protected bool FsmIsExiting => _fsm.IsNotNull() && _fsm.IsExiting;
        private UnityAction _requestNextStateUAction = default;
        private System.Action _requestNextStateAction = default;

        protected abstract void Activate();
        protected abstract void Deactivate();
        protected abstract void CleanUp();

        /// <summary>
        /// Registration spans Awake to OnDestroy rather than enable and disable, because the state
        /// itself toggles enabled and must keep reaching the controller while it is disabled.
        /// </summary>
        private void Awake() => Register(true);
        /// <summary>
        /// Subclass subscriptions follow enabled, so they exist only while the component is
        /// enabled, which the state drives.
        /// </summary>
        private void OnEnable() => AdditionalRegister(true);
        private void OnDisable() => AdditionalRegister(false);
        private void OnDestroy() => Register(false);

        private void Register(bool toggle)
        {
            if (_state.IsNull())
            {
                Debug.LogError( "State Controller " + name + " has no State configured!", this );
                return;
            }
            _state.RegisterController(this, toggle);
        }

        protected virtual void AdditionalRegister(bool toggle) { }

        protected void Update()
        {
            if (_fsm.IsNotNull() && _fsm.Paused)
                return;

            UpdateController();
        }
        private List<State> GetFsmStates() => _fsm?.States;
        /// <summary>
        /// Copy of the FSM's state list with null at index 0, so [A, B] becomes [null, A, B].
        /// </summary>
        private List<State> GetFsmStatesWithNull()
        {
            var result = new List<State>(GetFsmStates());
            result.Insert(0, null);
            return result;
        }
        #region Internal

        internal bool ActivateDuringSubFSM => _activateDuringSubFSM;

        internal void OnStatePrepare()
        {
            Prepare();
        }

        internal void OnStateActivated()
        {
            enabled = true;
            Activate();
        }

        internal void OnStateDeactivated()
        {
            enabled = false;
            Deactivate();
        }

        internal void OnStateCleanUp()
        {
            CleanUp();
        }
        #endregion


        #region Protected
        protected virtual void Prepare() { }
        protected virtual void UpdateController() { }
        protected bool CanRequestNextState() => _nextState.IsNotNull() && _fsm.CanRequest(_nextState);
        /// <summary>
        /// Returns false with an error when no next state is set, otherwise whatever the FSM's
        /// Request answers.
        /// </summary>
        protected bool TryRequestNextState()
        {
            if (_nextState == null)
            {
                Debug.LogError( name + " requested next state but it does not have one !", this );
                return false;
            }
            return _fsm.Request(_nextState);
        }
        #endregion
    }
}
