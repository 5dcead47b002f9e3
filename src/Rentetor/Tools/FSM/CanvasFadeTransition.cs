/*
 * Transition that shows one set of canvas fades and hides another, either instantly or by starting
 * all fades together and waiting until every one finishes; resetting reverses both sets
 * immediately.
 */
namespace Rentetor.Tools.FSM;
using System.Collections;
using UnityEngine;
using Rentetor.Tools.GUI;
using Rentetor.Helpers.Coroutines;

internal class CanvasFadeTransition : ResetableTransitionView
{
    [SerializeField]
    private bool _immediate;
    [SerializeField]
    private CanvasFade[] _toShow;
    [SerializeField]
    private CanvasFade[] _toHide;

    protected override IEnumerator GetRun()
    {
        // The pooled list goes back to the pool when the iterator completes, which is after the
        // wait below.
        using (PoolableList<WaitForRentetorCoroutine>.Pool(out var coroutines))
        {
            foreach (var target in this._toShow)
                coroutines.Add(this.Fade(target, true));

            foreach (var target in this._toHide)
                coroutines.Add(this.Fade(target, false));

            yield return coroutines.WaitForRoutines();
        }
    }

    private WaitForRentetorCoroutine Fade(CanvasFade fade, bool toggle)
    {
        if (this._immediate)
        {
            fade.FadeImmediate(toggle);
            // An immediate fade is already finished here, so a no-wait handle keeps the list
            // uniform.
            return CoroutineHelper.NoWaitForCoroutine;
        }
        return fade.FadeRoutine(toggle).StartAndWait();
    }

    protected override void OnReset()
    {
        foreach (var toHide in this._toShow)
            toHide.FadeImmediate(false);

        foreach (var target in this._toHide)
            target.FadeImmediate(true);
    }
}
