using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class RequestStatesTransition : TransitionView
{
    // --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
    [SerializeField] private FiniteStateMachine _targetFSM;
	[SerializeField] private List<State> _chain;
    private List<State> GetTargetStates => _targetFSM.Safe()?.States;

    // --------------------------------------------------------------------------
    // Own method

	// ......................................................................................
	protected override IEnumerator GetRun()
	{
		// An inactive machine ends the run at once.
		if (_targetFSM.IsActive == false)
        {
            yield break;
        }
        
        foreach (var state in _chain)
        {
	        State stateBeforeRequest = null;

	        // Waits out running transitions, then requests the next state of the chain.
	        while (_targetFSM.CurrentState != state)
	        {
		        if (_targetFSM.CurrentTransition.IsNotNull())
		        {
			        yield return null;
			        continue;
		        }

		        // If a request left the machine in the same state with no transition, repeating it
		        // would loop forever, so it logs and stops.
		        if (stateBeforeRequest == _targetFSM.CurrentState)
		        {
					Debug.LogError($"{this.GetName()} There is an infinite loop here. We still in the State {stateBeforeRequest.GetName()} after having Requesting the state {state.GetName()}", this);
					yield break;
		        }
		        
		        stateBeforeRequest = _targetFSM.CurrentState;
		        
		        var r = _targetFSM.Request(state);
		        
		        if (r == false)
		        {
			        yield break;
		        }
	        }
	        
	        // Cleared so the check starts fresh for the next state of the chain.
	        stateBeforeRequest = null;
        }
	}
}
