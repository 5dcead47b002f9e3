/*
 * Calls ResetTransition on every listed resettable view at once, as a transition that returns no
 * routine to wait on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class ResetTransitionView : TransitionView
    {
        [SerializeField] private List<ResetableTransitionView> _views;

        protected override IEnumerator GetRun()
        {
            foreach (ResetableTransitionView view in _views)
                view.ResetTransition();
            return null;
        }
    }
}
