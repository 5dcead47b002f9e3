/*
 * Mirrors whether an FSM transition is running. The base controller subscribes to the machine's
 * onTransition event while enabled, stores the latest flag in HasTransitionRunning, then calls a
 * virtual hook. The canvas-group subclass uses that hook to turn off interaction, and optionally
 * raycast blocking, while a transition runs, and to turn them back on afterwards.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/TransitionsCanvasGroupController")]
    public class TransitionsCanvasGroupController : TransitionsController
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private bool _disableRaycast;
        [SerializeField] private bool _disableInteractions = true;

        protected override void OnTransitionRunning(bool running)
        {
            if (_disableInteractions)
            {
                // Sets interactable to true when the transition ends, whatever its value was
                // before.
                _canvasGroup.interactable = !running;
            }

            if (_disableRaycast)
            {
                _canvasGroup.blocksRaycasts = !running;
            }
        }
    }

    [AddComponentMenu("Rentetor/FSM/TransitionsController")]
    public class TransitionsController : MonoBehaviour
    {
        #region Data
        [SerializeField] private FiniteStateMachine _fsm;
        #endregion
        #region Properties
        private Action<bool> _onTransitionAction;
        /// <summary>
        /// Cached so the handler added on enable is the same instance removed on disable or
        /// destroy.
        /// </summary>
        private Action<bool> OnTransitionAction => _onTransitionAction ??= OnTransition;
        public bool HasTransitionRunning { get; private set; }

        #endregion

        #region MonoBehaviour
        protected void OnEnable()
        {
            Register(true);
        }
        protected void OnDisable()
        {
            Register(false);
        }
        /// <summary>
        /// Removing the handler again after OnDisable does nothing, since removing a delegate that
        /// is not attached leaves the event unchanged.
        /// </summary>
        protected void OnDestroy()
        {
            Register(false);
        }
        #endregion
        #region Methods
        protected void Register(bool toggle)
        {
            if (_fsm != null)
            {
                if (toggle)
                    _fsm.onTransition += OnTransitionAction;
                else
                    _fsm.onTransition -= OnTransitionAction;
            }
        }

        private void OnTransition(bool transitionRunning)
        {
            HasTransitionRunning = transitionRunning;

            OnTransitionRunning(transitionRunning);
        }

        protected virtual void OnTransitionRunning(bool transitionRunning)
        {

        }
        #endregion
    }
}
