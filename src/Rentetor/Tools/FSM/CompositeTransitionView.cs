/*
 * Transition that runs its child transitions one after another, then calls each child's AfterRun,
 * and resets every child that supports resetting.
 */
namespace Rentetor.Tools.FSM;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompositeTransitionView : ResetableTransitionView
{
    [SerializeField]
    private List<TransitionView> _transitions;
    public IList<TransitionView> Transitions => this._transitions ?? (this._transitions = new List<TransitionView>());

    protected override IEnumerator GetRun()
    {
        foreach(var transition in this._transitions)
            yield return transition.Run();
    }

    protected override void AfterTransition()
    {
        foreach (var transition in this._transitions)
            transition.AfterRun();
    }

    protected override void OnReset()
    {
        foreach (var transition in this._transitions)
        {
            if (transition is ResetableTransitionView resetable)
                resetable.ResetTransition();
        }
    }

    private void FillTransitionInChild(int depth = 1)
    {
        this._transitions.Clear();
        this.gameObject.FillComponentsInChildren(true, depth, this._transitions);
        // This composite is removed in case the child search returned it, since running itself
        // would recurse.
        this._transitions.Remove(this);
    }
}
