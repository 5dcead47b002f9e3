/*
 * Forwards run, after-run and reset to one assigned transition view and does nothing when none is
 * assigned. Reset is passed on only if that view is itself resettable.
 */
using System.Collections;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public class ProxyTransition : ResetableTransitionView
    {
        [SerializeField] private TransitionView _transitionView;
        protected override IEnumerator GetRun()
        {
            if (_transitionView.IsNotNull())
            {
                // The nested run keeps this view marked as running until the inner view finishes.
                yield return _transitionView.Run();
            }
        }

        protected override void AfterTransition()
        {
            if (_transitionView.IsNotNull())
            {
                _transitionView.AfterRun();
            }
        }

        protected override void OnReset()
        {
            if (_transitionView.IsNotNull())
            {
                if (_transitionView is ResetableTransitionView resetable)
                {
                    resetable.ResetTransition();
                }
            }
        }
    }
}
