/*
 * Receives input enable and disable with the action, and each input event, within a navigation
 * context.
 */
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation
{
    public interface INavigableInputListener
    {
        void OnInputEnable(NavigationContext context, InputAction input);
        void OnInputDisable(NavigationContext context, InputAction input);
        void OnInput(NavigationContext context);
    }
}
