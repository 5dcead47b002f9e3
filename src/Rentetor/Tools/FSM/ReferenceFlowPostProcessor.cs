using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
[CreateAssetMenu(fileName = "ReferenceFlowPostProcessor.asset", menuName = "Rentetor/FSM/FlowPostProcessor/ReferenceFlowPostProcessor")]
internal class ReferenceFlowPostProcessor : FlowPostProcessor 
{
    private List<TransitionView> _transitions;
    
    /// <summary>
    /// Created lazily, so registration works without any set-up step.
    /// </summary>
    private List<TransitionView> Transitions => _transitions ?? (_transitions = new List<TransitionView>());
    
    /// <summary>
    /// Toggle true adds the transition, skipping null and duplicates; false removes it.
    /// </summary>
    internal void Register(TransitionView transition, bool toggle)
    {
	    if (toggle)
	    {
		    Transitions.AddNotNullNoDuplicate(transition);
		    return;
	    }
	    
	    Transitions.Remove(transition);
    }
    
    /// <inheritdoc/>
    protected override bool PostProcess(out IEnumerator postProcess)
    {
        // With nothing registered there is no routine and false is returned.
        if (Transitions.IsNullOrEmpty())
        {
	        postProcess = null;
            return false;
        }

        postProcess = PostProcessRoutine();
        
        return postProcess != null;
    }
    
    private IEnumerator PostProcessRoutine()
    {
	    // The pooled list of waits is returned to the pool when the routine leaves this block.
	    using (PoolableList<WaitForRentetorCoroutine>.Pool(out var waitForCoroutines))
	    {
		    foreach (var transition in Transitions)
		    {
			    // All registered transitions start together, then the routine waits for every one
			    // to finish.
			    waitForCoroutines.StartAndAddRoutine(transition.Run());
		    }
		    
		    yield return CoroutineHelper.WaitForRoutines(waitForCoroutines);
	    }
    }
}
