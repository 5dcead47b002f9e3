/*
 * Inverts another state condition. It reports the negation of the wrapped condition and forwards
 * the wrapped condition's changes negated.
 */
using System;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region NotStateCondition

	[AddComponentMenu("Rentetor/GUI/NotStateCondition")]
	class NotStateCondition : StateCondition
	{
		#region Properties

		[SerializeField]
		private StateCondition _condition = null;

		private Action<bool> _onConditionChangeCallback;

		private Action<bool> OnConditionChangeCallback => _onConditionChangeCallback ??= (toggle) => { CallOnConditionChange(!toggle); };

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
			// An unassigned condition counts as false, so its negation is true and nothing is
			// registered.
			return !_condition || !_condition.TryCheckCondition();
		}

		private void Register(bool toggle)
		{
			if (_condition)
				_condition.Register(OnConditionChangeCallback, toggle, this);
		}
	}

	#endregion
}
