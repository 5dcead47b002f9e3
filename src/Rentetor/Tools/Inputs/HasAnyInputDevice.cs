/*
 * Writes a bool target that says whether any of the listed control paths resolves to a device that
 * is added and enabled, with _exclude inverting the result. The check runs when the component
 * registers and on each input device change while the application has focus. The target is also
 * reported as a driven property.
 */
using Rentetor.Attributes;
using Rentetor.Tools.GUI;
using Rentetor.Tools.PropertyDriver;
using Rentetor.Tools.ValueTarget;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;

namespace Rentetor.Tools.Inputs
{
    [ExecuteAlways]
    internal class HasAnyInputDevice : ARegisterBehaviour, IPropertyDriverObject
    {
        [InputControl(layout = "InputDevice")]
        [SerializeField]
        private List<string> _controls;
        [SerializeField]
        private bool _exclude;

        [SerializeField]
        private BoolTarget _target;

        protected override void Register(bool register)
        {
            if (register)
            {
                InputSystem.onDeviceChange += InputSystem_onDeviceChange;
                CheckDevice();

                return;
            }

            InputSystem.onDeviceChange -= InputSystem_onDeviceChange;
        }

        private void InputSystem_onDeviceChange(InputDevice device, InputDeviceChange change)
        {
            // Device changes while unfocused are ignored, so the value can stay stale until the
            // next focused change or re-registration.
            if (!Application.isFocused) return;

            CheckDevice();
        }

        private void CheckDevice()
        {
            // The first matching device decides the result. An empty list, or no match, writes
            // _exclude: with _exclude true and a listed gamepad connected, the target gets false.
            foreach (var item in _controls)
            {
                var control = InputSystem.FindControl(item);
                // A path that finds no control yields a null control and so a null device, and
                // that entry is skipped.
                var device = control?.device;

                if (device != null && device.added && device.enabled)
                {
                    _target.SafeSetValue(!_exclude);
                    return;
                }
            }

            _target.SafeSetValue(_exclude);
        }

        public void FillDrivenProperty(HashSet<SDrivenProperty> tracked)
        {
            tracked.Add(_target.GetDrivenPropertySetValue());
        }

        private void OnValueChange()
        {
            // Rechecks only while active and enabled and when SafeCanExecute allows it.
            if (!isActiveAndEnabled || !this.SafeCanExecute()) return;

            CheckDevice();
        }
    }
}
