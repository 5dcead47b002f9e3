/*
 * Fades a canvas in or out as the state changes, with one configurable mode for turning on and one
 * for turning off. Init uses the off mode, so the starting look matches an inactive state. Mode
 * None leaves the canvas untouched.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateCanvasFade

	public class StateCanvasFade : StateComponent
	{
		#region Properties

		private enum Mode
		{
			None,
			Show,
			Hide,
		}

		[SerializeField]
		private CanvasFade _canvasFade = null;

		[SerializeField]
		private Mode _onEnableMode = Mode.Show;

		[SerializeField]
		private Mode _onDisableMode = Mode.Hide;

		#endregion

		protected override void StateInit()
		{
			ApplyMode(_onDisableMode);
		}

		protected override void StateOn()
		{
			ApplyMode(_onEnableMode);
		}

		protected override void StateOff()
		{
			ApplyMode(_onDisableMode);
		}

		private void ApplyMode(Mode mode)
		{
			switch (mode)
			{
				case Mode.None:
					break;

				case Mode.Show:
					_canvasFade.SafeFade(true);
					break;

				case Mode.Hide:
					_canvasFade.SafeFade(false);
					break;
			}
		}
	}
	#endregion
}
