/*
 * Starts every child transition as its own coroutine, with an optional stagger, and can wait for
 * all of them. The routine list lives between runs, so a new run or a reset first stops and clears
 * leftover routines. With _waitCompletion off, the run ends right after the last start, and the
 * children keep going until the next run or reset stops them.
 */
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.FSM
{
    public class ParallelTransitionView : ResetableTransitionView
    {
        [SerializeField] private FloatValueRef _delay;
        [SerializeField] private BoolValueRef _waitCompletion = new(true);
        [SerializeField] private List<TransitionView> _transitions;

        private List<WaitForRentetorCoroutine> _routines;
        /// <summary>
        /// Created on first use with capacity for one routine per child.
        /// </summary>
        private List<WaitForRentetorCoroutine> Routines => _routines ??= new(_transitions.SafeCount());

        protected override IEnumerator GetRun()
        {
            var routines = Routines;
            routines.SafeStopIfRunning();
            routines.ClearStoppedRoutines();

            float delay = _delay.SafeGetOrDefault();

            foreach (var transition in _transitions)
            {
                routines.Add(transition.Run().StartCoroutine());

                // A zero delay starts all children in the same frame.
                if (!Mathf.Approximately(delay, 0f))
                    yield return new RentetorWaitForSeconds(_delay);
            }

            if (!_waitCompletion)
                yield break;

            if (!routines.AreAllNullOrStopped())
                yield return routines.WaitForRoutines();

            // After waiting, stops anything still marked running and empties the list for the next
            // run.
            routines.SafeStopIfRunning();
            routines.ClearStoppedRoutines();
        }

        protected override void AfterTransition()
        {
            foreach (var transition in _transitions)
                transition.AfterRun();
        }

        protected override void OnReset()
        {
            var routines = Routines;
            routines.SafeStopIfRunning();
            routines.ClearStoppedRoutines();

            foreach (var transition in _transitions)
            {
                if (transition is ResetableTransitionView resetable)
                    resetable.ResetTransition();
            }
        }
    }
}
