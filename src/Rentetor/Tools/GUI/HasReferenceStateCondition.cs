/*
 * Reports whether the serialized reference currently holds a value, and tells listeners only when
 * that answer flips. On enable it registers a callback with the reference, records the current
 * answer and announces it. On disable it unregisters.
 */
using Rentetor.Tools.References;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region HasReferenceStateCondition

	[AddComponentMenu("Rentetor/GUI/HasReferenceStateCondition")]
	class HasReferenceStateCondition : StateCondition
	{
		#region Properties

		[SerializeField]
		private Reference _reference = null;

		private bool Value => _reference.IsNotNull() && _reference.HasValue;

		private bool PreviousValue { get; set; }

		private Action _onTargetChangeCallback;

		/// <summary>
		/// The delegate is built once and cached, so the same instance is passed to the reference
		/// when registering and when unregistering.
		/// </summary>
		private Action OnTargetChangeCallback => _onTargetChangeCallback ??= OnReferenceChanged;

		#endregion

		private void OnEnable()
		{
			Register(true);
			PreviousValue = CheckCondition();
			CallOnConditionChange(PreviousValue);
		}

		private void OnDisable()
		{
			Register(false);
		}

		protected override bool CheckCondition()
		{
			if (!_reference)
				return false;

			return Value;
		}

		private void Register(bool toggle)
		{
			if (_reference)
				_reference.Register(this, OnTargetChangeCallback, toggle);
		}

		private void OnReferenceChanged()
		{
			if (Value != PreviousValue)
			{
				PreviousValue = Value;
				CallOnConditionChange(Value);
			}
		}
	}

	#endregion
}
