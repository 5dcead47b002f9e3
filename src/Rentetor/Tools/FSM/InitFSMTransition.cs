/*
 * Transition view whose run initialises another FSM, requests its entry state, and can wait until
 * that FSM is active. Unlike InitFSMProcessor, it runs even when the target FSM is already active.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.Extensions;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
 
    internal class InitFSMTransition : TransitionView
    {
        #region Field
        
        [SerializeField] private bool _wait = true;
        [SerializeField] private FiniteStateMachine _targetFSM;
        [SerializeField] private State _entryState;

        #endregion

        protected override IEnumerator GetRun()
        {
            // Init logs an error and returns when the target is mid-transition; the following
            // request is then refused as blocked.
            _targetFSM.Init();
            if (_entryState != null)
            {
                _targetFSM.Request(_entryState);
            }

            while(_wait && !_targetFSM.IsActive)
            {
                yield return null;
            }
        }
        #region Getter/Setter
        
        private List<State> GetTargetStates => _targetFSM.Safe()?.States;
        
        #endregion
    }
}
