/*
 * Navigation listener that maps one input action onto one button. Interaction changes on the
 * button feed straight into SetInteractionChange, so the (action, listener) pair is registered
 * with the context only while the button is usable. When the context enables the input, the target
 * shows the serialized input action. Firing the input sends a submit event to the button.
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

[ExecuteAlways]
public class NavigableInputActionListener : ANavigableInputActionListener {
	[SerializeField]
	private InputActionTarget _target;

	[SerializeField]
	private LButton _receiver;
	private LButton _receiverRegistered;

	private Action<bool> _onInteractionChangeCallback;

	/// <summary>
	/// Cached once so subscribing and unsubscribing pass the same delegate instance.
	/// </summary>
	private Action<bool> OnInteractionChangeCallback => _onInteractionChangeCallback ??= SetInteractionChange;

	protected override bool TryListen(NavigationContext context, InputAction input, bool toggle) {
		// With no receiver, nothing can take the input, so the listener reports itself unusable
		// and is not registered.
		if(_receiver.IsNull())
			return false;
		_receiver.Listen(ref _receiverRegistered, OnInteractionChangeCallback, toggle);
		return _receiver.AllowInterraction && _receiver.IsInteractable;
	}

	public override void OnInputEnable(NavigationContext context, InputAction input) {
		// Uses the serialized value reference, not the input parameter, so the target can follow
		// the reference if it changes.
		_target.SafeSetValueRef(_inputAction);
	}

	public override void OnInput(NavigationContext context) {
		// The result of the submit is not used.
		var submit = context.Execute<ISubmitHandler>(_receiver.gameObject, ExecuteEvents.submitHandler);
	}

	public override void OnInputDisable(NavigationContext context, InputAction input) {
		_target.SafeSetValueRef(null);
	}

	public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
		base.FillDrivenProperty(tracked);
		tracked.Add(_target.GetDrivenPropertySetValueRef());
	}


}
