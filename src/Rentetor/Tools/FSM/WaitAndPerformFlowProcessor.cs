/*
 * Flow post-process that waits until a target FSM is in one of the listed states, pauses it there,
 * and runs an optional nested post-process. It then unpauses the machine and optionally requests a
 * follow-up state. While this runs, it is registered as a condition whose Evaluate fails whenever
 * its first state argument is one of the listed states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rentetor.Tools.Condition;

namespace Rentetor.Tools.FSM
{
    [CreateAssetMenu(fileName = "WaitAndPerformFlowProcessor.flow.asset", menuName = "Rentetor/FSM/FlowPostProcessor/WaitAndPerformFlowProcessor")]
    internal class WaitAndPerformFlowProcessor : FlowPostProcessor, ITransitionCondition, ICondition<State, State>
    {
        [SerializeField] private FiniteStateMachine _targetFSM;
        [SerializeField] private List<State> _stats;
        [SerializeField] private FlowPostProcess _process;
        [SerializeField] private State _request;

        protected override bool PostProcess(out IEnumerator postProcess)
        {
            postProcess = WaitForStates();
            return true;
        }

        protected IEnumerator WaitForStates()
        {
            _targetFSM.RegisterCondition(this, true);
            if (_stats.Contains(_targetFSM.CurrentState))
            {
                _targetFSM.Paused = true;
            }
            else
            {
                _targetFSM.onTransition += OnTransition;
                // The loop ends once the machine reports Paused, which OnTransition sets after a
                // transition finishes in a listed state.
                while (!_targetFSM.Paused)
                {
                    yield return null;
                }
            }

            yield return _process?.PostProcess();

            _targetFSM.RegisterCondition(this, false);
            _targetFSM.Paused = false;
            if (_request.IsNull()) yield break;
            _targetFSM.Request(_request);
        }

        private void OnTransition(bool toggle)
        {
            // The start-of-transition signal is ignored; only the false signal is handled.
            if (toggle)
                return;

            if (!_stats.Contains(_targetFSM.CurrentState))
                return;

            _targetFSM.onTransition -= OnTransition;
            _targetFSM.Paused = true;
        }

        public bool Evaluate(State arg1, State arg2)
        {
            return !_stats.Contains(arg1);
        }

        private List<State> GetTargetStates => _targetFSM.Safe()?.States;

    }
}
