/*
 * Runs a wrapped transition view's routine through the assigned SkipTime and returns no routine
 * when no view is set. Reset is forwarded only to a resettable wrapped view.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    internal class SkipTransitionView : ResetableTransitionView
    {
        [SerializeField] private TransitionView _view;
        [SerializeField] private SkipTime _skipTime;
        protected override IEnumerator GetRun()
        {
            if (_view.IsNull())
                return null;

            return _skipTime.Run(_view.Run());
        }

        protected override void OnReset()
        {
            if (_view.IsNotNull())
            {
                if (_view is ResetableTransitionView resetable)
                {
                    resetable.ResetTransition();
                }
            }
        }
    }
}
