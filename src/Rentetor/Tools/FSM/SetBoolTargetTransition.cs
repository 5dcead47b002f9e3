using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class SetBoolTargetTransition : ResetableTransitionView
{
    // ====================================================================================
	// Class
	// ------------------------------------------------------------------------------------
	/// <summary>
	///     Class used to store a target value pair
	/// </summary>
	[System.Serializable]
	private struct STargetBool
	{
		[SerializeField] private bool _value;
		[SerializeField] private FsmCondition _condition;
		[SerializeField] private BoolTarget _target;
		
		/// <summary>
		/// When a condition is set, the fixed value is not used.
		/// </summary>
		private bool ShowValue => _condition.IsNull();


		/// <summary>
		/// Any set condition decides the value, and it is read each time Value is used.
		/// </summary>
		public bool Value
		{
			get
			{
				if (_condition.IsNotNull())
				{
					return _condition.IsValid();
				}

				return _value;
			}
		}
		
		public STargetBool(bool value, FsmCondition condition, BoolTarget target)
		{
			_value = value;
			_condition = condition;
			_target = target;
		}
		
		public void Apply()
		{
			Apply(Value);
		}
		
		public void Apply(bool value)
		{
			_target.SafeSetValue(value);
		}
		
		// --------------------------------------------------------------------------
		public static implicit operator BoolTarget(STargetBool value) => value._target;
	}
	
	// --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
	[SerializeField] private List<STargetBool> _targets;
	[SerializeField] private bool _resetWithOppositeValue;

	// ------------------------------------------------------------------------------------
	protected override IEnumerator GetRun()
	{
        // Each target gets its current value at run time.
        foreach (var item in _targets)
        {
	        item.Apply();
        }

		return CoroutineHelper.Null;
	}
	
	// ------------------------------------------------------------------------------------
	protected override void OnReset()
	{
		// Without the opposite-value option, reset leaves the targets as they are.
		if (!_resetWithOppositeValue)
        {
            return;
        }
        
        foreach (var item in _targets)
        {
	        // The condition is read again here, so the opposite of its current result may differ
	        // from the value written at run time.
	        item.Apply(!item.Value);
        }
	}
}
