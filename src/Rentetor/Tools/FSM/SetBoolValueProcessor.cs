using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using Values;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM;

// ====================================================================================
// Class
// --------------------------------------------------------------------------
internal class SetBoolValueProcessor : FlowPostProcessor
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
		/// <summary>
		/// The value written to the target when the processor runs.
		/// </summary>
		[SerializeField] private bool _value;
		[SerializeField] private BoolValue _target;

		public bool Value
		{
			set => _value = value;
			get => _value;
		}
		
		public STargetBool(bool value, BoolValue target)
		{
			_value = value;
			_target = target;
		}
		
		public void Apply()
		{
			Apply(_value);
		}
		
		public void Apply(bool value)
		{
			_target.SafeSet(value);
		}
		
		// --------------------------------------------------------------------------
		public static implicit operator BoolValue(STargetBool value) => value._target;
	}
	
	// --------------------------------------------------------------------------
    // Fields
	// ......................................................................................
	[SerializeField] private List<STargetBool> _targets;

	/// <summary>
	/// Writes every value at once and returns false, since there is no routine.
	/// </summary>
	protected override bool PostProcess(out IEnumerator postProcess)
	{
		foreach (var target in _targets)
		{
			target.Apply();
		}

		postProcess = null;

		return false;
	}
}
