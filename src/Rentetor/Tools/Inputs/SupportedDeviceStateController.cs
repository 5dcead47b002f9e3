/*
 * Swaps the input system's supported-devices list for _controls while the state is active, and
 * restores the list that was there before once it deactivates.
 */
using Rentetor.Tools.FSM;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;
using UnityEngine.InputSystem.Utilities;

namespace Rentetor.Tools.Inputs
{
    internal class SupportedDeviceStateController : StateController
    {
        //controls such as InputDevice > Haptics
        [SerializeField]
        [InputControl(layout = "InputDevice")]
        private string[] _controls;

        private bool _registered;
        private ReadOnlyArray<string> _backup;
        protected override void Activate()
        {
            // The backup is taken only on the first activation, so a repeated Activate cannot
            // overwrite it with _controls.
            if (!_registered)
            {
                _backup = InputSystem.settings.supportedDevices;
                _registered = true;
            }
            
            InputSystem.settings.supportedDevices = _controls;
        }

        protected override void Deactivate()
        {
            // Without a prior activation there is no backup, so nothing is restored.
            if (!_registered)
                return;

            _registered = false;
            InputSystem.settings.supportedDevices = _backup;
        }

        protected override void CleanUp()
        {
        }
        
    }
}
