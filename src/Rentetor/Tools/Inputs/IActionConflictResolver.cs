/*
 * Decides which input actions and controls are valid, and finds the valid action for a given
 * control.
 */
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{
    public interface IActionConflictResolver
    {
        bool IsValid(InputAction action);
        bool IsControlValid(InputAction action, InputControl control);
        bool TryGetValidAction(InputControl control, out InputAction action);
    }
}
