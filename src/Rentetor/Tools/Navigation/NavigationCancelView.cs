/*
 * Navigation handler view driven by the cancel action of the manager's InputSystem UI module.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation;

public class NavigationCancelView : ANavigationHandlerView {
	protected override bool TryGetListenedInputAction(NavigationContext context, out InputAction action) {
		action = context?.Manager?.InputSystemUI?.cancel;
		// A null context makes the action null, so this returns false before TryGetListener is
		// called; otherwise a listener handling NavigationCancel must exist for that action.
		return action is not null && context.TryGetListener(NavigationInterfaceMessage.NavigationCancel, action, out INavigableCancel _);
	}
}
