/*
 * State controller that relays each lifecycle phase (prepare, activate, deactivate and clean up)
 * to every controller in its list, in list order, through their public OnState entry points.
 */
namespace Rentetor.Tools.FSM;

using System.Collections.Generic;
using UnityEngine;

public class ProxyController : StateController
{
    [SerializeField]
    private List<StateController> _controller;

    protected override void Prepare()
    {
        foreach(var controller in this._controller)
            controller.OnStatePrepare();
    }

    protected override void Activate()
    {
        foreach (var controller in this._controller)
            controller.OnStateActivated();
    }

    protected override void Deactivate()
    {
        foreach (var controller in this._controller)
            controller.OnStateDeactivated();
    }

    protected override void CleanUp()
    {
        foreach (var controller in this._controller)
            controller.OnStateCleanUp();
    }
}
