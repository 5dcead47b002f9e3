namespace Rentetor.Tools.FSM;

using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

internal class PauseFSMStateController : StateController
{
    [SerializeField]
    private bool _duringTransition;
    [SerializeField]
    private bool _duringState = true;
    [SerializeField]
    private FsmPause _pause;

    protected override void Prepare()
    {
        base.Prepare();
        this.PauseFSM(this._duringTransition);
    }

    protected override void Activate()
    {
        this.PauseFSM(this._duringState);
    }

    protected override void Deactivate()
    {
        this.PauseFSM(this._duringTransition);
    }

    protected override void CleanUp()
    {
        this.PauseFSM(false);
    }

    private void PauseFSM(bool pause)
    {
        this._pause.Pause(pause);
    }
}
