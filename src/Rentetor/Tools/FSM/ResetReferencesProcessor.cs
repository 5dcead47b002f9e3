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
[CreateAssetMenu(fileName = "ResetReferencesProcessor.flow.asset", menuName = "Rentetor/FSM/FlowPostProcessor/ResetReferencesProcessor")]
internal class ResetReferencesProcessor : FlowPostProcessor
{
    [SerializeField] private List<Reference> _references;

    /// <summary>
    /// Resets the references synchronously and returns false, since there is no routine to wait
    /// for.
    /// </summary>
    protected override bool PostProcess(out IEnumerator postProcess)
    {
        foreach (var reference in _references)
        {
            // Null or destroyed entries are skipped.
            if (reference)
            {
                reference.Reset();
            }
        }

	    postProcess = null;

        return false;
    }
}
