/*
 * Abstract state controller that ties a button to the state lifecycle: the button is interactable
 * only while the state is active, and each click is forwarded to the subclass's PerformOnClick.
 */
namespace Rentetor.Tools.FSM;
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class ButtonStateController : StateController
{
    [SerializeField]
    private Button _button;

    protected abstract void PerformOnClick();

    private UnityEngine.Events.UnityAction _onClickAction;
    /// <summary>
    /// Created lazily once, so adding and removing the listener use the same delegate.
    /// </summary>
    private UnityEngine.Events.UnityAction OnClickAction => this._onClickAction ?? (this._onClickAction = this.OnClick);

    protected override void AdditionalRegister(bool toggle)
    {
        this._button.Listen(this.OnClickAction, toggle);
    }

    protected override void Activate()
    {
        this._button.interactable = true;
    }

    protected override void CleanUp()
    {
    }

    protected override void Deactivate()
    {
        this._button.interactable = false;
    }

    private void OnClick()
    {
        this.PerformOnClick();
    }

    protected void SetInteractable(bool interactable)
    {
        this._button.interactable = interactable;
    }
}
