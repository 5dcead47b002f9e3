/*
 * Writes true to a bool target when the controlled state activates and false when it deactivates;
 * cleanup does nothing.
 */
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    class IsCurrentStateController : StateController
    {
        [SerializeField] private BoolTarget _target;

        protected override void Activate() => _target.SafeSetValue(true);
        protected override void CleanUp() { }
        protected override void Deactivate() => _target.SafeSetValue(false);
    }
}
