/*
 * Calls ResetValue on each listed value target when the routine is advanced, then ends without
 * waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rentetor.Tools.ValueTarget;

namespace Rentetor.Tools.FSM
{
    internal class ResetValueTargetTransition : TransitionView
    {
        [SerializeField] List<ValueTarget.ValueTarget> _targets;
        protected override IEnumerator GetRun()
        {

            foreach (ValueTarget.ValueTarget target in _targets)
            {
                // Unity's bool conversion treats both unassigned and destroyed objects as false.
                if (target)
                    target.ResetValue();
            }

            yield break;
        }
    }
}
