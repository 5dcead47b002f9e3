/*
 * Mirrors the state onto a bool target. The target is true while the state is on, and false after
 * init and whenever the state turns off.
 */
using Rentetor.Tools.ValueTarget;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateBoolSwap

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateBoolSwap")]
	class StateBoolSwap : StateComponent
	{
		[SerializeField, ShowIfGroup("_values"), HideReferenceObjectPicker, HideLabel]
		private BoolTarget _target = null;

		protected override void StateInit()
		{
			ApplyValue(false);
		}

		protected override void StateOn()
		{
			ApplyValue(true);
		}

		protected override void StateOff()
		{
			ApplyValue(false);
		}

		private void ApplyValue(bool value)
		{
			_target.SafeSetValue(value);
		}
	}

	#endregion
}
