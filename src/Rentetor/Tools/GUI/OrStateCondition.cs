using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region OrStateCondition

	[AddComponentMenu("Rentetor/GUI/OrStateCondition")]
	class OrStateCondition : StateCondition
	{
		#region Properties

		[SerializeField]
		private List<StateCondition> _conditions = null;

		private Action<bool> _onConditionChangeCallback;

		private Action<bool> OnConditionChangeCallback => _onConditionChangeCallback ??= (toggle) => { CallOnConditionChange(toggle || CheckCondition()); };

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
			foreach (var condition in _conditions)
			{
				if (condition.TryCheckCondition())
					return true;
			}

			return false;
		}

		private void Register(bool toggle)
		{
			foreach (var condition in _conditions)
			{
				condition.Register(OnConditionChangeCallback, toggle, this);
			}
		}

#if UNITY_EDITOR

		[Button("Get GUIConditions", ButtonSizes.Medium), PropertyOrder(-1)]
		private void FetchStateConditions()
		{
			GetComponentsInChildren(true, _conditions);
			_conditions.Remove(this);
		}

#endif
	}

	#endregion
}
