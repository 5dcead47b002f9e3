/*
 * Resets every listed FSM exit-state condition as a transition step. The resets happen as soon as
 * GetRun is called, and CoroutineHelper.Null is returned as the routine.
 */
using System.Collections;
using System.Collections.Generic;
using Rentetor.Helpers.Coroutines;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class ResetFSMExitStateConditionTransitionView : TransitionView
    {
        [SerializeField] private List<FsmExitStateCondition> _conditions;
        protected override IEnumerator GetRun()
        {
            foreach (FsmExitStateCondition condition in _conditions)
                condition.ResetCondition();

            return CoroutineHelper.Null;
        }
    }
}
