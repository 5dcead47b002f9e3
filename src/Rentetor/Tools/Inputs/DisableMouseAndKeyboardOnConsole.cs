/*
 * On console platforms, disables every enabled keyboard and mouse when the component is enabled,
 * and again on each input device change. Elsewhere it does nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Inputs
{

    public class DisableMouseAndKeyboardOnConsole : MonoBehaviour
    {
        /// <summary>
        /// Both OnEnable and the disabling pass check this, so non-console builds never touch
        /// devices.
        /// </summary>
        private bool IgnoreDisable()
            => !SafeEditorUtility.IsConsolePlatform();

        private void OnEnable()
        {
            if (IgnoreDisable()) return;

            // Every device change reruns the pass, so a keyboard or mouse connected later is
            // disabled as well.
            InputSystem.onDeviceChange += OnDeviceChangeEventHandler;
            DisableMousesAndKeyboards();
        }

        private void OnDisable()
        {
            // Removing the handler is harmless even when OnEnable returned before adding it.
            InputSystem.onDeviceChange -= OnDeviceChangeEventHandler;
        }

        private void OnDeviceChangeEventHandler(InputDevice device, InputDeviceChange arg2)
        {
            DisableMousesAndKeyboards();
        }

        private void DisableMousesAndKeyboards()
        {
            if (IgnoreDisable()) return;

            foreach (InputDevice device in InputSystem.devices)
            {
                // Devices that are already disabled are skipped.
                if (!device.enabled)
                {
                    continue;
                }

                if (device is Keyboard || device is Mouse)
                    InputSystem.DisableDevice(device);
            }
        }
    }
}
