using System.Collections.Generic;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class RequestStatesController : StateController
{
    // --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
    [SerializeField] private FiniteStateMachine _targetFSM;
    [SerializeField] private State _requestOnActivate;
    [SerializeField] private State _requestOnDesactivate;
    [SerializeField] private bool _requestDuringTransition;
    [SerializeField] private bool _requestDuringUpdate;
    private List<State> GetTargetStates => _targetFSM.Safe()?.States;

    // --------------------------------------------------------------------------
    // Base method
    protected override void Prepare()
    {
        base.Prepare();
        
		// Requests the activate state already at transition time only when that option is on.
		if (!_requestDuringTransition)
        {
            return;
        }

        TryRequest(_requestOnActivate);
    }

    protected override void Activate()
    {
        TryRequest(_requestOnActivate);
    }
    
    protected override void UpdateController()
    {
        base.UpdateController();
        
        if (!_requestDuringUpdate)
        {
            return;
        }

        TryRequest(_requestOnActivate);
    }

    /// <summary>
    /// When requests already happen during the transition, deactivation does not request again.
    /// </summary>
    protected override void Deactivate()
    {
        if (_requestDuringTransition)
        {
            return;
        }

        TryRequest(_requestOnDesactivate);
    }

    protected override void CleanUp()
    {
        TryRequest(_requestOnDesactivate);
    }

    // --------------------------------------------------------------------------
    // Own method
    private bool TryRequest(State state)
    {
        // A null state or a missing machine means no request.
        if (state.IsNull()) return false;

        if(_targetFSM.IsNull()) return false;
        
        // While a transition runs, no new request is made; true only when it already heads to this
        // state.
        if (_targetFSM.CurrentTransition.IsNotNull())
        {
            return _targetFSM.CurrentTransition.To == state;
        }
        
        if (_targetFSM.CurrentState == state)
        {
            return true;
        }
        
        return _targetFSM.Request(state);
    }
}
