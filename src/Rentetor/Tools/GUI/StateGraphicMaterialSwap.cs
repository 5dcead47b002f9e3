/*
 * Assigns a material to a UI graphic when the state turns on. Init and turning off change nothing,
 * so the material stays after the state ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rentetor.Tools.GUI
{
	#region StateGraphicMaterialSwap

	[AddComponentMenu("Rentetor/GUI/StateComponent/StateGraphicMaterialSwap")]
	class StateGraphicMaterialSwap : StateComponent
	{
		[SerializeField]
		private Graphic _target = null;

		[SerializeField]
		private Material _material = null;

		protected override void StateInit()
		{

		}

		protected override void StateOn()
		{
			ApplyValue(_material);
		}

		protected override void StateOff()
		{

		}

		private void ApplyValue(Material value)
		{
			_target.material = value;
		}
	}

	#endregion
}
