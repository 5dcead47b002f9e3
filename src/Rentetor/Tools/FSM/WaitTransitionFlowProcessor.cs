/*
 * Flow post-process that holds the flow while any watched FSM is mid-transition or has no current
 * state (unless _waitActiveOnly is set). It also holds while any FSM in the exit list is still
 * active or transitioning. If nothing needs waiting, it reports no post-process; otherwise it
 * returns a routine that re-checks once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(fileName = "WaitTransitionFlowProcessor.flow.asset", menuName = "Rentetor/FSM/FlowPostProcessor/WaitTransitionFlowProcessor")]
    internal class WaitTransitionFlowProcessor : FlowPostProcessor
    {
        [SerializeField] private List<FiniteStateMachine> _fsms;
        [SerializeField] private List<FiniteStateMachine> _fsmToExit;

        [SerializeField] private bool _waitActiveOnly = false;

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            if (!KeepWaiting())
            {
                postProcess = null;
                return false;
            }

            postProcess = WaitForStates();
            return true;
        }

        protected IEnumerator WaitForStates()
        {
            // The do-while always yields at least one frame before re-checking, since PostProcess
            // already found a reason to wait.
            do
            {
                yield return null;
            }
            while (KeepWaiting());
        }

        private bool KeepWaiting()
        {
            foreach (FiniteStateMachine fsm in _fsms)
            {
                if (KeepWaiting(fsm))
                    return true;
            }

            foreach (FiniteStateMachine fsm in _fsmToExit)
            {
                if (fsm.IsActive || fsm.CurrentTransition.IsNotNull())
                    return true;
            }

            return false;
        }

        private bool KeepWaiting(FiniteStateMachine fsm)
        {
            State currentNodeOrNull = fsm.CurrentState.Safe();
            // With _waitActiveOnly true, a machine without a current state no longer holds the
            // flow; only a running transition does.
            return fsm.CurrentTransition.Safe() != null || (currentNodeOrNull == null && !_waitActiveOnly);
        }
    }
}
