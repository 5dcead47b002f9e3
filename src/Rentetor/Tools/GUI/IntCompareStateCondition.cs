/*
 * Compares two integer getters with a chosen operator and reports the result as a condition. On
 * enable, one cached callback is subscribed to both getters and the current result is announced. A
 * change on either side recomputes the whole comparison. Disabling unsubscribes from both getters.
 */
using Rentetor.Tools.ValueTarget;
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region IntCompareStateCondition

	[AddComponentMenu("Rentetor/GUI/IntCompareStateCondition")]
	class IntCompareStateCondition : StateCondition
	{
		#region Properties

		public enum EIntComparer
		{
			Equals,
			NotEquals,
			LessOrEquals,
			Less,
			GreaterOrEquals,
			Greater,
		}

		[SerializeField]
		private IntTargetGetter _value = null;

		[SerializeField]
		private EIntComparer _comparer;

		[SerializeField]
		private IntTargetGetter _compare = null;

		private Action<int> _onConditionChangeCallback;

		/// <summary>
		/// The int a getter passes is ignored; both sides are read again. Caching the delegate lets
		/// unregistration match registration.
		/// </summary>
		private Action<int> OnConditionChangeCallback => _onConditionChangeCallback ??= (toggle) => { CallOnConditionChange(CheckCondition()); };

		#endregion

		private void OnEnable()
		{
			Register(true);
			CallOnConditionChange(CheckCondition());
		}

		private void OnDisable()
		{
			Register(false);
		}

		protected override bool CheckCondition()
		{
			var value = _value.SafeGetValue(0);
			var compare = _compare.SafeGetValue(0);

			// Example: value 3 and compare 5 give true for LessOrEquals and false for Greater. Any
			// comparer value not listed falls to false.
			switch (_comparer)
			{
				case EIntComparer.Equals:
					return value == compare;

				case EIntComparer.NotEquals:
					return value != compare;

				case EIntComparer.LessOrEquals:
					return value <= compare;

				case EIntComparer.Less:
					return value < compare;

				case EIntComparer.GreaterOrEquals:
					return value >= compare;

				case EIntComparer.Greater:
					return value > compare;

				default:
					return false;
			}
		}

		private void Register(bool toggle)
		{
			_value.SafeRegister(this, OnConditionChangeCallback, toggle);
			_compare.SafeRegister(this, OnConditionChangeCallback, toggle);
		}
	}

	#endregion
}
