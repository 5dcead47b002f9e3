/*
 * Runs the transition views found on a spawner's items, either one after another or staggered in
 * parallel. Each operation gathers the item components anew into a pooled list that its using
 * block returns, so run, after-run and reset act on the items present at that moment. Reset is
 * forwarded only to items that are themselves resetable.
 */
using Rentetor.Helpers.Coroutines;
using Rentetor.Tools.GUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Values;

namespace Rentetor.Tools.FSM
{
    public class ListSpawnerTransitionView : ResetableTransitionView
    {
        [SerializeField] private ListSpawner _spawner;
        [SerializeField] private bool _inParallel;
        [SerializeField] private FloatValueRef _delay;

        protected override IEnumerator GetRun()
        {
            using (PoolTransitions(out var transitions))
            {
                if (_inParallel)
                {
                    using (PoolableList<WaitForRentetorCoroutine>.Pool(out var routines))
                    {
                        foreach (var transition in transitions)
                        {
                            // Example: three items with delay 0.2 start at 0, 0.2 and 0.4 s, and
                            // the run then waits until all three routines finish.
                            routines.Add(transition.Run().StartCoroutine());
                            yield return new RentetorWaitForSeconds(_delay);
                        }

                        yield return routines.WaitForRoutines();
                    }

                    // Ends here so the parallel branch does not also fall through to the
                    // sequential loop.
                    yield break;
                }

                // Sequential mode: each item's Run finishes before the next starts.
                foreach (var transition in transitions)
                    yield return transition.Run();
            }
        }

        protected override void AfterTransition()
        {
            using (PoolTransitions(out var transitions))
            {
                foreach (var transition in transitions)
                    transition.AfterRun();
            }
        }

        protected override void OnReset()
        {
            using (PoolTransitions(out var transitions))
            {
                foreach (var transition in transitions)
                {
                    if (transition is ResetableTransitionView resetable)
                        resetable.ResetTransition();
                }
            }
        }

        /// <summary>
        /// The caller must dispose the returned handle; the list is valid only inside that using
        /// block.
        /// </summary>
        private PoolableList<TransitionView> PoolTransitions(out List<TransitionView> transitions)
        {
            var disposable = PoolableList<TransitionView>.Pool(out transitions);
            _spawner.FillItemComponent(transitions);
            return disposable;
        }
    }
}
