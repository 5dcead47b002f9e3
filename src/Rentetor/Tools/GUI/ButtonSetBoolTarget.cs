/*
 * On each button click, writes a bool to a target: either the fixed _valueToSet or, when
 * _valueToggle is on, the opposite of the target's current value.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    using System;
    using Rentetor.Tools.ValueTarget;

    internal class ButtonSetBoolTarget : MonoBehaviour
    {
        [SerializeField]
        private LButton _button = null;

        [SerializeField]
        private BoolTarget _target = null;

        [SerializeField]
        private bool _valueToSet = true;

        [SerializeField]
        private bool _valueToggle = false;

        private Action _onClickAction = null;
        private Action OnClickAction => _onClickAction ??= OnClick;

        private void Awake()
        {
            // Listening runs from Awake to OnDestroy, so clicks still count while this component
            // is disabled.
            Register(true);
        }

        private void OnDestroy()
        {
            Register(false);
        }

        private void Register(bool toggle)
        {
            _button.ListenClick(OnClickAction, toggle);
        }

        private void OnClick()
        {
            bool oldValue = _target.SafeGetValue();
            // _valueToggle takes precedence over _valueToSet.
            bool newValue = _valueToggle ? !oldValue : _valueToSet;

            _target.SafeSetValueIfChange(newValue);
        }
    }
}
