/*
 * Listens to the performed phase of a referenced input action while the StateController base keeps
 * this controller active. Each performed event reads a TValue and sends it as a message to
 * IInputValueHandler<TValue> components on the target GameObject. InputAxisStateController fixes
 * TValue to float.
 */
using Rentetor.Tools.Inputs;
using Rentetor.Tools.FSM;
using UnityEngine;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.GUI
{
	public class InputAxisStateController : InputValueStateController<float>
	{

	}

	public abstract class InputValueStateController<TValue> : StateController where TValue : struct
	{
		[SerializeField] private InputActionValueRef _action;
		[SerializeField] private GameObjectValueRef _target;

		private System.Action<InputAction> _onPerformNavigationCallback;

		/// <summary>
		/// Creates the delegate once, so registering and unregistering pass the same instance.
		/// </summary>
		private System.Action<InputAction> OnPerformNavigationCallback => _onPerformNavigationCallback ?? (_onPerformNavigationCallback = OnPerformNavigation);

		protected override void Activate()
		{
			Register(true);
		}

		protected override void Deactivate()
		{
			Register(false);
		}

		protected override void CleanUp()
		{

		}

		private void Register(bool toggle)
		{
			_action.SafeRegisterPerform(OnPerformNavigationCallback, toggle);
		}

		private void OnPerformNavigation(InputAction inputAction)
		{
			// Events whose value can't be read as TValue are dropped without sending a message.
			if (!inputAction.SafeTryReadValue(out TValue tValue))
				return;

			((GameObject)_target).Execute<bool, IInputValueHandler<TValue>, TValue>(InputInterfaceMessages<TValue>.HandleValue, tValue, out var result);
		}
	}
}
