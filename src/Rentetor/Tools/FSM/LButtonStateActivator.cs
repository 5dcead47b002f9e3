/*
 * State activator driven by a button: a click requests the next state. Init starts with activation
 * off. Every SetCanActivate call also sets the button's interactable flag when _setInteractable is
 * on, so the button is clickable only while activation is allowed.
 */
using System;
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.FSM
{
    [AddComponentMenu("Rentetor/FSM/LButtonStateActivator")]
    public class LButtonStateActivator : StateActivator
    {
        [SerializeField] private LButton _button;
        [SerializeField] bool _setInteractable = true;

        private Action _onClickAction;

        private Action OnClickAction => _onClickAction ??= OnClick;

        protected override void Init()
        {
            base.Init();
            SetCanActivate(false);
        }

        protected override void AdditionalRegister(bool toggle)
        {
            _button.ListenClick(OnClickAction, toggle);
        }

        /// <summary>
        /// Virtual so subclasses can change what a click does.
        /// </summary>
        protected virtual void OnClick() => RequestNextState();

        protected override void SetCanActivate(bool toggle)
        {
            base.SetCanActivate(toggle);

            if (_setInteractable)
                _button.SafeSetInteractable(toggle);
        }
    }
}
