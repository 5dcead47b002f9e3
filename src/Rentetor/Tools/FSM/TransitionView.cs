/*
 * Base class for the view side of a state machine transition. Each view binds itself to one
 * Transition asset on Awake and unbinds on destroy. Run wraps the subclass routine: it logs,
 * enables the component and raises IsRunning, calls BeforeTransition, runs the nested routine,
 * then clears both flags. AfterRun is a separate call for the after hook. Between runs the
 * component stays disabled. The private Odin helpers support inspector validation of the chosen
 * transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;
using Rentetor.Tools.FSM;
using Sirenix.OdinInspector;

namespace Rentetor.Tools.FSM
{
    public abstract class TransitionView : MonoBehaviour
    {
        #region data
        [SerializeField] private FiniteStateMachine _fsm;
        [SerializeField] private Transition _transition;
        #endregion
        #region MonoBehaviour
        protected void Awake()
        {
            Register(true);
            IsRunning = false;
            enabled = false;
        }

        protected virtual void OnDestroy()
        {
            Register(false);
        }
        #endregion
        #region abstract

        protected abstract IEnumerator GetRun();

        #endregion
        protected bool IsRunning { get; private set; }

        private void Register(bool toggle)
        {
            // Both the FSM and the transition must be assigned; otherwise the view is never bound
            // or unbound.
            if (_fsm.IsNull() || _transition.IsNull())
                return;

            _transition.RegisterView(this, toggle);
        }

        public IEnumerator Run()
        {
            Debug.Log($"Run transition {name}", this);
            enabled = true;
            IsRunning = true;

            BeforeTransition();

            // If the caller stops this coroutine early, the lines after this yield never run,
            // leaving the component enabled and IsRunning true.
            yield return GetRun();

            enabled = false;
            IsRunning = false;
        }

        internal void AfterRun()
        {
            AfterTransition();
        }

        #region virtuals
        protected virtual void BeforeTransition()
        {
        }
        protected virtual void AfterTransition()
        {

        }
        #endregion
        #region odin inspector
        private List<Transition> GetFsmTransitions()
        {
            return _fsm.Safe()?.Transitions;
        }

        private bool ValidateTransition(Transition transition, ref string errorMessage, ref InfoMessageType? messageType)
        {
            if (_fsm.IsNull())
                return true;

            if (transition.IsNull())
            {
                messageType = InfoMessageType.Error;
                errorMessage = $"You need to select a transition from the {_fsm.GetName()} or setting fsm to null.";
                return false;
            }

            if (!_fsm.Transitions.Contains(_transition))
            {
                messageType = InfoMessageType.Warning;
                errorMessage = $"You need to select a transition from the {_fsm.GetName()}, and the transition {_transition.GetName()} is not in this fsm.";
                return false;
            }

            return true;
        }

        #endregion


    }
}
