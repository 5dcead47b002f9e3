/*
 * Flow post-processor that runs another FSM to completion. It declines, returning false with no
 * routine, when no sub FSM is set or it is already active. Otherwise the routine subscribes a
 * pooled callback to the sub FSM's onExit, initialises it, requests the entry state if one is set,
 * and waits until the callback fires before unsubscribing.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;
namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(fileName = "SubFSMFlowPostProcessorflowSubFSM.asset", menuName = "Rentetor/FSM/FlowPostProcessor/SubFSMFlowPostProcessor")]
    class SubFSMFlowPostProcessor : FlowPostProcessor
    {
        [SerializeField] private FiniteStateMachine _subFSM = default;
        [SerializeField] private State _entryState = default;

        private List<State> GetStates => _subFSM.States;

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            if (_subFSM.IsNull() || _subFSM.IsActive)
            {
                postProcess = null;
                return false;
            }
            postProcess = PostProcessRoutine();
            return true;
        }

        private IEnumerator PostProcessRoutine()
        {
            using (WaitForCallbackCoroutine.Pool(out var callback))
            {
                // Subscribed before Init and Request so an exit raised while starting is not
                // missed.
                _subFSM.onExit += callback.Callback;
                _subFSM.Init();
                if (_entryState != null)
                    _subFSM.Request(_entryState);
                yield return callback;
                _subFSM.onExit -= callback.Callback;
            }
        }
    }
}
