/*
 * On each overrider update, after the base update has run, flips the overridden state whenever the
 * configured input action reports a trigger.
 */
using Rentetor.Tools.Inputs;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/InputToggleStateOverrider")]
    class InputToggleStateOverrider : StateOverrider
    {
        [SerializeField] private InputActionValueRef _overrideKey;

        protected override void UpdateOverrider()
        {
            base.UpdateOverrider();

            if (_overrideKey.SafeIsTriggerred())
                ToggleOverridden();
        }
    }
}
