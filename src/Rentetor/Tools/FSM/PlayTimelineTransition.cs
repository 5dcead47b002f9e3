using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;
using UnityEngine.Playables;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class PlayTimelineTransition : ResetableTransitionView
{
    [SerializeField] private PlayableDirector _playableDirector;

	// ------------------------------------------------------------------------------------
	protected override IEnumerator GetRun()
    {
        // Starts the director, then waits until the timeline has completed.
        _playableDirector.Play();
        
        yield return _playableDirector.WaitForCompletion();
    }
    
    // ------------------------------------------------------------------------------------
	protected override void OnReset()
    {
	    // Stops and rewinds to the initial time so the next run starts from the beginning.
	    _playableDirector.Stop();
	    _playableDirector.time = _playableDirector.initialTime;
	}
}
