/*
 * Keeps a static list of resolvers and treats an action, or an action's control, as valid only
 * when every resolver accepts it, so with no resolvers any non-null action passes. Adding or
 * removing a resolver calls InputSystemUtilities.CallOnValidChange. TryGetValidControl checks the
 * action first, then its active control, then scans the action's other controls for one that
 * passes. TryGetValidAction asks resolvers in list order and stops at the first that returns an
 * action.
 */
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;

namespace Rentetor.Tools.Inputs
{

    public static class ActionConflictResolver
    {
        private static List<IActionConflictResolver> _resolvers;
        private static List<IActionConflictResolver> Resolvers => _resolvers ?? (_resolvers = new List<IActionConflictResolver>());

        public static void AddResolver(IActionConflictResolver resolver)
        {
            Resolvers.Add(resolver);
            // Runs after the list has changed, so anything that re-checks validity in response
            // sees the new set of resolvers.
            InputSystemUtilities.CallOnValidChange();
        }

        public static void RemoveResolver(IActionConflictResolver resolver)
        {
            Resolvers.Remove(resolver);
            InputSystemUtilities.CallOnValidChange();
        }

        public static bool IsActionValid(InputAction action)
        {
            if (action == null) return false;

            // An empty resolver list falls through to true.
            foreach (var checker in Resolvers)
            {
                if (!checker.IsValid(action)) return false;
            }

            return true;
        }

        public static bool IsControlValid(InputAction action, InputControl control)
        {
            // Order matters: a null control fails before any resolver is asked, and the action
            // itself must pass before each control check.
            if (control == null) return false;
            if (!IsActionValid(action)) return false;

            foreach (var checker in Resolvers)
            {
                if (!checker.IsControlValid(action, control)) return false;
            }

            return true;
        }
        public static bool TryGetValidControl(InputAction action, out InputControl validControl, bool includeMissingDevices = false)
        {
            if (!IsActionValid(action))
            {
                validControl = null;
                return false;
            }

            // The active control is tried first; if it is null, IsControlValid rejects it and the
            // scan below runs.
            validControl = action.activeControl;
            if (IsControlValid(action, validControl))
                return true;

            using (action.SafePoolControls(out var list, includeMissingDevices))
            {
                // The active control was already rejected above, so it is dropped before the scan.
                list.Remove(validControl);

                if (list.IsNullOrEmpty())
                    return false;

                foreach (var control in list)
                {
                    // Remove takes out only the first occurrence, so this skips any further copies
                    // of the active control.
                    if (validControl == control) continue;

                    if (IsControlValid(action, control))
                    {
                        validControl = control;
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool TryGetValidAction(InputControl control, out InputAction action)
        {
            // The first resolver that succeeds decides the result; later resolvers aren't asked.
            foreach (var checker in Resolvers)
            {
                if(checker.TryGetValidAction(control, out action))
                    return true;
            }

            action = null;
            return false;
        }
    }

}
