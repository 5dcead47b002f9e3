/*
 * Helpers for state machine objects that return silently on a null receiver and otherwise turn a
 * bool into the matching call. For a State, true activates and false deactivates. For a
 * StateComponent, true calls OnStateOn and false calls OnStateOff.
 */
using Rentetor.Tools.FSM;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public static class StateExtensions
    {
        public static void SafeInitState(this State state)
        {
            if (state == null)
            {
                return;
            }
            state.Init();
        }
        public static void SafeToggleState(this State state, bool toggle)
        {
            if (state == null)
            {
                return;
            }
            if (toggle)
            {
                state.Activate();
                return;
            }
            state.Desactivate();
        }
        public static void SafeToggleState(this StateComponent stateComponent, bool toggle)
        {
            if (stateComponent == null)
            {
                return;
            }

            if (toggle)
            {
                stateComponent.OnStateOn();
                return;
            }
            stateComponent.OnStateOff();
        }
    }
}
