/*
 * Runs a nested state machine as a transition. It subscribes to the sub-machine's exit event,
 * initializes it, optionally requests an entry state, and waits until the exit callback fires
 * before unsubscribing.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class SubFSMTransition : TransitionView
    {
        [SerializeField] private FiniteStateMachine _subFSM;
        [SerializeField] private State _entryState;
        protected override IEnumerator GetRun()
        {
            WaitForCallbackCoroutine callback = WaitForCallbackCoroutine.Pool();
            _subFSM.onExit += callback.Callback;

            _subFSM.Init();
            if (_entryState != null)
                _subFSM.Request(_entryState);

            yield return callback;

            _subFSM.onExit -= callback.Callback;
        }

        private List<State> GetStates => _subFSM.States;

    }
}
