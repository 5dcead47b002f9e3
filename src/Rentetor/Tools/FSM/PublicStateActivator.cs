using Rentetor.Helpers.Coroutines;
using Values;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
[AddComponentMenu("Rentetor/FSM/PublicStateActivator")]
public class PublicStateActivator : StateActivator
{
    // --------------------------------------------------------------------------
    // Member
	// ......................................................................................
    public bool CanActivate => base.CanActivate;

    public bool AutoActivation
    {
        get => _autoActivation;
        // Writes through the value reference rather than replacing it, so other holders of the
        // reference see the change.
        set => _autoActivation.SetValue(value);
    }
    
    [SerializeField] private BoolValueRef _autoActivation = new BoolValueRef(false);

    /// <summary>
    /// Automatic activation happens only while the flag is true.
    /// </summary>
    protected override bool TryAutomaticActivation()
    {
        return AutoActivation;
    }

    private void CallRequest()
    {
        RequestNextState();
    }
}
