/*
 * Navigable that stands in for another navigable supplied by a value reference. Interactability
 * and TryGet lookups are forwarded to the current target, and false is returned when none is set.
 * While enabled, the proxy listens both to the target's navigation changes and to changes of the
 * reference itself, and on any change it raises its own navigation change. It also passes that
 * change up to parent handlers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Values;

namespace Rentetor.Tools.Navigation;

[ExecuteAlways]
[DisallowMultipleComponent]
public class NavigableProxy : ANavigable, INavigableProxy<INavigable>, INavigableProxy<INavigableGroup> {
	[SerializeField]
	private NavigableValueRef _target;

	private Action _onValueChangeCallback;
	private Action _onNavigationChangeCallback;

	private NavigableReference _registeredReference;

	private ANavigable _registered;


	private Action OnValueChangeCallback => _onValueChangeCallback ??= OnValueChange;
	private Action OnNavigationChangeCallback => _onNavigationChangeCallback ??= OnNavigationChange;

	/// <summary>
	/// With no target, the proxy reports itself as not interactable.
	/// </summary>
	public override bool IsInteractable => _target.SafeGetOrDefault().Safe()?.IsInteractable ?? false;

	public bool TryGet<T>(out T navigable) where T : INavigable {
		var reference = _target.SafeGetOrDefault();
		if(reference.IsNull()) {
			navigable = default;
			return false;
		}
		// Delegates the type check to the target, so a target of the wrong type yields false.
		return reference.TryGetNavigable(out navigable);
	}

	public bool TryGet(out INavigable navigable) => TryGet<INavigable>(out navigable);

	public bool TryGet(out INavigableGroup navigable) => TryGet<INavigableGroup>(out navigable);

	protected override void OnEnable() {
		base.OnEnable();
		// Notifies before registering, so parents update even if registration reports no change.
		OnNavigationChange();
		Register(true);
	}

	protected override void OnDisable() {
		Register(false);
		OnNavigationChange();
		base.OnDisable();
	}

	public override void OnNavigationChange() {
		base.OnNavigationChange();
		// Also sends the change up the parent hierarchy, so groups containing the proxy learn of
		// it.
		gameObject.ExecuteInParent<INavigationChangeHandler>(NavigationInterfaceMessage.NavigationChangeHandler);
	}

	private void Register(bool toggle) {
		// Subscribes OnNavigationChange to the target and OnValueChange to the reference; the
		// registered target and reference are kept in the ref fields so the same ones are
		// unsubscribed later.
		var valueChanged = _target.ListenValueRef<ANavigable, Action, NavigableReference>(this, OnNavigationChangeCallback, OnValueChangeCallback, ref _registered, ref _registeredReference, toggle);
		if(!valueChanged)
			return;
		OnNavigationChange();
	}

	private void OnValueChange() {
		// A new reference value rebinds to the new target while the component is active; when
		// inactive, it unregisters instead.
		Register(isActiveAndEnabled);
	}
}
