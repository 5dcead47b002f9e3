/*
 * Base class for navigation listeners that bind an input action to a receiver while navigation is
 * active on them. When the listener is enabled, the subclass's TryListen reports whether a usable
 * receiver exists, and that result decides whether the pair (input action, this listener) is
 * registered with the current navigation context. Disabling unregisters the pair. Subclasses call
 * OnReceiverChange when a receiver's interaction state changes, so the registration follows it.
 * The nested InputActionListener pairs one button with an input-action target, for subclasses that
 * drive several receivers.
 */
using System;
using System.Collections.Generic;
using Rentetor.Attributes.Drawers;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Values;

namespace Rentetor.Tools.Navigation;

public abstract class ANavigableInputActionListener : ANavigableListener, INavigableInputListener {
	[SerializeField]
	protected InputActionValueRef _inputAction;

	/// <summary>
	/// Tracks what SafeRegister last registered; it is passed by ref so repeated toggles can be
	/// matched against the earlier registration.
	/// </summary>
	private IRegistrer<(InputAction, INavigableInputListener)> _registrerInput;

	protected abstract bool TryListen(NavigationContext context, InputAction input, bool toggle);
	public abstract void OnInputEnable(NavigationContext context, InputAction input);
	public abstract void OnInput(NavigationContext context);
	public abstract void OnInputDisable(NavigationContext context, InputAction input);

	protected override void OnEnable() {
		// Clears the subclass's input display before the base enable runs, so a component starts
		// with no input shown until the context enables it.
		OnInputDisable(Context, InputAction);
		base.OnEnable();
	}

	protected override void UpdateTarget(ANavigable value) {
		base.UpdateTarget(value);
	}

	protected override void OnListenerEnable(NavigationContext context) {
		// Registration depends on the receiver being usable at this moment, not just on the
		// listener being enabled.
		var validReceiver = TryListen(context, InputAction, true);
		SetInteractionChange(validReceiver);
	}

	protected override void OnListenerDisable(NavigationContext context) {
		TryListen(context, InputAction, false);
		SetInteractionChange(false);
	}

	protected InputAction InputAction => _inputAction.SafeGetOrDefault();

	/// <summary>
	/// Re-runs the check after a receiver's interaction changes; without a context there is nothing
	/// to register with, so it returns early.
	/// </summary>
	protected void OnReceiverChange() {
		if(Context == null)
			return;
		var validReceiver = TryListen(Context, InputAction, true);
		SetInteractionChange(validReceiver);
	}

	protected void SetInteractionChange(bool toggle) {
		// The context must implement IRegistrer of this pair, or the explicit cast throws
		// InvalidCastException.
		var registrer = (IRegistrer<(InputAction, INavigableInputListener)>)Context;
		registrer.SafeRegister((InputAction, (INavigableInputListener)this), toggle, ref _registrerInput);
	}

	[Serializable]
	[DrawChildProperty("_receiver")]
	protected class InputActionListener {
		[SerializeField]
		private LButton _receiver;
		[SerializeField]
		private InputActionTarget _target;

		private LButton _registered;

		private InputActionValueRef _input;

		private Action<bool> _onInteractionChangeCallback;
		private Action<bool> _onReceiverInteractionChangeCallback;

		private Action<bool> OnReceiverInteractionChangeCallback => _onReceiverInteractionChangeCallback ??= OnInteractionChange;

		public bool TryListen(Action<bool> onInteractionChange, bool toggle) {
			// The forwarding callback is kept only while listening, so a later interaction change
			// after toggling off forwards nothing.
			_onInteractionChangeCallback = toggle ? onInteractionChange : null;
			_receiver.Listen(ref _registered, OnReceiverInteractionChangeCallback, toggle);
			// True only when the button both allows interaction and is interactable.
			return _receiver.AllowInterraction && _receiver.IsInteractable;
		}

		public void SetTarget(InputActionValueRef input, bool toggle) {
			_input = toggle ? input : null;
			// Even when enabling, the target receives the input only if the receiver is usable
			// now; otherwise it is cleared to null.
			toggle &= _receiver.AllowInterraction && _receiver.IsInteractable;
			_target.SafeSetValueRef(toggle ? _input : null);
		}
		
		public bool Execute(NavigationContext context) {
			// Sends a submit event to the receiver's GameObject through the navigation context, as
			// if the button had been submitted.
			return context.Execute<ISubmitHandler>(_receiver.gameObject, ExecuteEvents.submitHandler);
		}

		public void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
			tracked.Add(_target.GetDrivenPropertySetValueRef());
		}
		private void OnInteractionChange(bool allowInteraction) {
			_onInteractionChangeCallback?.Invoke(allowInteraction);
			// After SetTarget(false) clears _input, a later interaction change still sets null, so
			// the target stays empty.
			_target.SafeSetValueRef(allowInteraction ? _input : null);
		}
	}
}
