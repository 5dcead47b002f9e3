using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
[CreateAssetMenu(fileName = "RequestStatesProcessor.flow.asset", menuName = "Rentetor/FSM/FlowPostProcessor/RequestStatesProcessor")]
internal class RequestStatesProcessor : FlowPostProcessor
{
    [SerializeField] private FiniteStateMachine _targetFSM;
    [SerializeField] private List<State> _chain;
    private List<State> GetTargetStates => _targetFSM.Safe()?.States;
    
    protected override bool PostProcess(out IEnumerator postProcess)
    {
        postProcess = null;

        // An inactive machine gets no chain, and false means nothing to wait for.
        if (!_targetFSM.IsActive)
        {
            return false;
        }
        
        postProcess = WaitForStates();
        
        return true;
    }

    /// <summary>
    /// Walks the chain in order, moving on to each state only once the machine is in the one before
    /// it.
    /// </summary>
    protected IEnumerator WaitForStates()
    {
        foreach (var state in _chain)
        {
            while (_targetFSM.CurrentState != state)
            {
                // Waits a frame while a transition is under way, then checks again.
                if (_targetFSM.CurrentTransition.IsNotNull())
                {
                    yield return null;
                }
                else
                {
                    // A refused request ends the whole chain.
                    var r = _targetFSM.Request(state);

                    if (!r)
                    {
                        yield break;
                    }

                    yield return null;
                }
            }
        }
    }
}
