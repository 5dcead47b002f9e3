using Rentetor.Tools.References;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// ------------------------------------------------------------------------------------
/// <summary>
///     Automatically called upon entering the State.
/// </summary>
// --------------------------------------------------------------------------
internal class ResetReferencesTransition : TransitionView
{
    [SerializeField] private List<Reference> _references;

	/// <summary>
	/// All resets happen at once on the first step, with nothing to wait for.
	/// </summary>
	protected override IEnumerator GetRun()
    {
        foreach (var reference in _references)
        {
            if (reference)
            {
                reference.Reset();
            }
        }

        yield break;
    }
}
