/*
 * Base class for effects that a State switches. Its public methods only forward to the abstract
 * init, on and off hooks that subclasses implement.
 */
using UnityEngine;

namespace Rentetor.Tools.GUI
{
	#region StateComponent

	public abstract class StateComponent : MonoBehaviour
	{
		protected abstract void StateInit();

		protected abstract void StateOn();

		protected abstract void StateOff();

		public void OnStateInit() => StateInit();

		public void OnStateOn() => StateOn();

		public void OnStateOff() => StateOff();
	}

	#endregion
}
