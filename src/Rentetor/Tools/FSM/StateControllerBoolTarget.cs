/*
 * Drives a bool target from the state lifecycle: true while active, configurable values during the
 * transitions into and out of the state, and false on clean-up.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class StateControllerBoolTarget : StateController
    {
        [SerializeField] private bool _activeDuringToTransition;
        [SerializeField] private bool _activeDuringFromTransition;
        [SerializeField] private bool _dontDeactivateOnFsmExit;
        [SerializeField] private ValueTarget.BoolTarget _target;

        protected override void Prepare()
        {
            base.Prepare();
            // Prepare runs before activation, so the target shows _activeDuringToTransition during
            // the incoming transition.
            _target.SafeSetValue( _activeDuringToTransition );
        }

        protected override void Activate()
        {
            _target.SafeSetValue(true);
        }

        protected override void Deactivate()
        {
            // When the whole FSM is exiting and this is set, the target keeps its current value.
            if (FsmIsExiting && _dontDeactivateOnFsmExit)
                return;

            _target.SafeSetValue( _activeDuringFromTransition );
        }

        protected override void CleanUp()
        {
            _target.SafeSetValue(false);
        }
    }
}
