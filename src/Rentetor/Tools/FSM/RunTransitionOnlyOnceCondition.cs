using System;
using UnityEngine;
using Rentetor.Tools.GUI;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// ------------------------------------------------------------------------------------
/// <summary>
///     The FiniteStateMachine can access its condition at any time.
/// </summary>
// --------------------------------------------------------------------------
[CreateAssetMenu(fileName = "RunTransitionOnlyOnceCondition", menuName = "Rentetor/FSM/RunTransitionOnlyOnceCondition")]
public class RunTransitionOnlyOnceCondition : FsmCondition, ILockableUpdateable
{
    private TransitionView _transition;
    
    /// <summary>
    /// Valid only while no transition has been registered, so the guarded transition can pass once
    /// until reset.
    /// </summary>
    public override bool IsValid()
    {
        return _transition.IsNull();
    }
    
	private Action _onConditionChange;

	/// <summary>
	/// Explicit interface member that fires the listeners directly.
	/// </summary>
	void ILockableUpdateable.CallUpdateCallback()
	{
		_onConditionChange?.Invoke();
	}

	public void RegisterUpdateCallback(Action callback, bool toggle)
	{
		if (toggle)
		{
			_onConditionChange += callback;
			return;
		}

		_onConditionChange -= callback;
	}

	/// <summary>
	/// Public entry point, which may fire the listeners now or later.
	/// </summary>
	public void CallUpdateCallback()
	{
		this.TryCallUpdateCallbackOrDelay();
	}

	/// <summary>
	/// Storing the transition makes the condition invalid; listeners are told at once.
	/// </summary>
	internal void RegisterTransition(TransitionView transition)
	{
		_transition = transition;

		CallUpdateCallback();
	}

	/// <summary>
	/// Clearing the transition makes the condition valid again.
	/// </summary>
	internal void ResetTransition()
	{
		_transition = null;

		CallUpdateCallback();
	}
}
