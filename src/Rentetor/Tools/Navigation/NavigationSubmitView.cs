using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation
{
    /// <summary>
    /// Adds a custom visual effect when a INavigableSubmit reacts while the NavigationContext is used.
    /// </summary>
    public class NavigationSubmitView : ANavigationHandlerView, INavigableSubmit
    {
        public void OnSubmit(NavigationContext context) => Process(context);

        protected override bool TryGetListenedInputAction(NavigationContext context, out InputAction action)
        {
            action = context?.Manager?.InputSystemUI?.submit;
            // Only reacts when some INavigableSubmit listens for the submit action on this
            // context.
            return action != null && context.TryGetListener(NavigationInterfaceMessage.NavigationSubmit, action, out INavigableSubmit _);
        }
    }
}
