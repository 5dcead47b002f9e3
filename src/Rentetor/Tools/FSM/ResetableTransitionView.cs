/*
 * ResetTransition exposes each subclass's OnReset publicly, so other views can return it to its
 * start.
 */
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    public abstract class ResetableTransitionView : TransitionView
    {
        protected abstract void OnReset();
        public void ResetTransition()
        {
            OnReset();
        }
    }
}
