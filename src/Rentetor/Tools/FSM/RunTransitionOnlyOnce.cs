using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
public class RunTransitionOnlyOnce : TransitionView
{
	[SerializeField] private RunTransitionOnlyOnceCondition _condition;

	/// <summary>
	/// Registers itself with the condition, which turns invalid from then on, and returns no
	/// routine.
	/// </summary>
	protected override IEnumerator GetRun()
	{
		// Without a condition an error is logged and nothing is registered.
		if (_condition.IsNull())
		{
			Debug.LogError($"The Condition was missing.", this);
			return null;
		}

		_condition.RegisterTransition(this);
		
		return null;
	}

}
