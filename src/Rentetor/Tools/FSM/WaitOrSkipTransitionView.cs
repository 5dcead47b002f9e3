/*
 * Waits a configured number of seconds, passed through SkipTime when one is assigned and as a
 * plain wait when it is not.
 */
using System.Collections;
using Rentetor.Helpers.Coroutines;
using Values;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class WaitOrSkipTransitionView : TransitionView
    {
        [SerializeField] private FloatValueRef _duration;
        [SerializeField] private SkipTime _skipTime;

        protected override IEnumerator GetRun()
        {
            RentetorWaitForSeconds waitFor = new RentetorWaitForSeconds(_duration);

            return _skipTime.Safe()?.Run(waitFor) ?? waitFor;
        }
    }
}
