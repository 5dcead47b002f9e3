/*
 * State activator driven by a UI button: a click requests the next state, and the button's
 * interactable flag follows whether activation is currently allowed.
 */
namespace Rentetor.Tools.FSM;

using System;
using UnityEngine;
using UnityEngine.UI;
using Event = UnityEngine.Event;

[AddComponentMenu("Rentetor/FSM/" + nameof(ButtonStateActivator))]
public class ButtonStateActivator : StateActivator
{
    [SerializeField]
    private Button _button;

    private UnityEngine.Events.UnityAction _onClickAction;
    /// <summary>
    /// Built once and cached, so registering and unregistering pass Listen the same delegate
    /// instance.
    /// </summary>
    private UnityEngine.Events.UnityAction OnClickAction => this._onClickAction ?? (this._onClickAction = this.OnClick);

    protected override void AdditionalRegister(bool toggle)
    {
        this._button.Listen(OnClickAction, toggle);
    }

    protected virtual void OnClick()
    {
        this.RequestNextState();
    }

    protected override void SetCanActivate(bool toggle)
    {
        this._button.SafeSetInteractable(toggle);
    }
}
