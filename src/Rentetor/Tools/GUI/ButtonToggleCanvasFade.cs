/*
 * Toggles a CanvasFade on every button click. The listener is added in Awake and removed in
 * OnDestroy, so it persists through enable and disable.
 */
using UnityEngine;
using Values;

namespace Rentetor.Tools.GUI
{
    using System;
    internal class ButtonToggleCanvasFade : MonoBehaviour
    {
        [SerializeField]
        private LButton _button = null;

        [SerializeField]
        private CanvasFade _canvasFade = null;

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
            _canvasFade.Toggle();
        }

}
}
