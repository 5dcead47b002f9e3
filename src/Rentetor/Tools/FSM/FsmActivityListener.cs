/*
 * Mirrors a FiniteStateMachine's IsActive flag and its transition-running flag to subclasses.
 * Awake subscribes a per-update callback and a transition handler, then pushes the current
 * activity once so subclasses start in sync. OnDestroy unsubscribes both. The update callback
 * compares the machine's flag with the cached IsActive and calls OnActivityChanged only when they
 * differ, so subclasses see changes rather than every tick.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/FsmActivityListener")]
    public abstract class FsmActivityListener : MonoBehaviour
    {
        [SerializeField] private FiniteStateMachine _fsm;

        private Action _onUpdate;
        private Action<bool> _onTransitionAction;

        protected bool IsActive { get; set; }
        protected bool HasTransitionRunning { get; private set; }
        /// <summary>
        /// Lazily cached so subscribing and unsubscribing use the same delegate instance.
        /// </summary>
        private Action OnUpdateAction => _onUpdate ??= OnUpdate;
        private Action<bool> OnTransitionAction => _onTransitionAction ??= OnTransition;

        private void Awake()
        {
            Register(true);
            if (_fsm.IsNotNull())
                SetActivity();
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            if (_fsm.IsNotNull())
            {
                _fsm.RegisterFsmUpdate(OnUpdateAction, toggle);
                // Removing before adding keeps at most one subscription if Register(true) runs
                // again; with toggle false only the removal happens.
                _fsm.onTransition -= OnTransitionAction;

                if (toggle)
                    _fsm.onTransition += OnTransitionAction;
            }
        }

        private void OnUpdate()
        {
            if (_fsm.IsActive != IsActive)
                SetActivity();
        }

        private void SetActivity()
        {
            IsActive = _fsm.IsActive;
            OnActivityChanged(IsActive);
        }

        private void OnTransition(bool transitionRunning)
        {
            HasTransitionRunning = transitionRunning;
            OnTransitionRunning(transitionRunning);
        }

        protected abstract void OnActivityChanged(bool isActive);
        protected abstract void OnTransitionRunning(bool transitionRunning);
    }
}
