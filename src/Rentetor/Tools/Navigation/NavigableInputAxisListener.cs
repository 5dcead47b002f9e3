/*
 * Navigation listener that splits one axis input between two buttons, previous and next. The
 * listener counts as usable when either button is usable, and each button's interaction change
 * routes back through OnReceiverChange to recheck that and re-register. When the input is enabled,
 * each button's target shows the input only if that button is usable at that moment. Firing the
 * input reads the axis as a float and submits the button on the matching side.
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
public class NavigableInputAxisListener : ANavigableInputActionListener {
	[SerializeField]
	private InputActionListener _previous;
	[SerializeField]
	private InputActionListener _next;

	private Action<bool> _onInteractionChangeCallback;

	private Action<bool> OnInteractionChangeCallback => _onInteractionChangeCallback ??= OnInteractionChange;

	protected override bool TryListen(NavigationContext context, InputAction input, bool toggle) {
		var forwardCallback = OnInteractionChangeCallback;
		// Both receivers are toggled in this call, whichever of them is usable.
		var previousListening = _previous.TryListen(forwardCallback, toggle);
		var nextListening = _next.TryListen(forwardCallback, toggle);
		// Registered with the context if at least one side can take the input; for example, only
		// "next" usable still yields true.
		return previousListening || nextListening;
	}

	public override void OnInputEnable(NavigationContext context, InputAction input) {
		_previous.SetTarget(_inputAction, true);
		_next.SetTarget(_inputAction, true);
	}

	public override void OnInput(NavigationContext context) {
		// Any positive value goes to next; zero and negative values go to previous, e.g. 1 submits
		// next, while -1 or 0 submits previous.
		if(context.InputAction.ReadValue<float>() > 0f)
			_next.Execute(context);
		else
			_previous.Execute(context);
	}

	public override void OnInputDisable(NavigationContext context, InputAction input) {
		_next.SetTarget(_inputAction, false);
		_previous.SetTarget(_inputAction, false);
	}

	public override void FillDrivenProperty(HashSet<SDrivenProperty> tracked) {
		base.FillDrivenProperty(tracked);
		_previous.FillDrivenProperty(tracked);
		_next.FillDrivenProperty(tracked);
	}

	/// <summary>
	/// The new interaction value is ignored; OnReceiverChange reads both buttons again instead.
	/// </summary>
	private void OnInteractionChange(bool toggle){
		OnReceiverChange();
	}
}
