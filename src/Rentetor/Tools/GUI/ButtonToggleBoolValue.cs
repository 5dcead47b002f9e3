/*
 * Flips a shared bool value on every button click, listening from Awake until OnDestroy.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    using System;

    internal class ButtonToggleBoolValue : MonoBehaviour
    {
        [SerializeField]
        private LButton _button = null;

        [SerializeField]
        private BoolValue _isInAttackMode = null;

        private Action _onClickAction = null;
        private Action OnClickAction => _onClickAction ??= OnClick;

        private void Awake()
        {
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
            // The value is read and then written, so each click inverts whatever it currently
            // holds.
            _isInAttackMode.SafeSet(!_isInAttackMode.SafeGetValue());
        }
    }
}
