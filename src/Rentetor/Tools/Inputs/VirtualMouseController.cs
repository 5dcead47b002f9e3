/*
 * Turns a VirtualMouseInput cursor on and off for the PlayerInput user. The switch action flips
 * the virtual mouse action map, which IsEnable reads and writes. UpdateActivation then fades the
 * cursor canvas, blocks navigation and adds, enables and pairs the virtual mouse device, or
 * disables and unpairs it. Control scheme changes also rerun UpdateActivation. Point positions are
 * stored and, when they come from another device, copied to the virtual cursor.
 */
using System;
using Rentetor.Tools.GUI;
using Rentetor.Tools.IMGUI;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using Values;

namespace Rentetor.Tools.Inputs
{
    public class VirtualMouseController : UIBehaviour
    {
        [SerializeField]
        private InputActionValueRef _virtualMouseSwitchAction;
        [SerializeField]
        private CanvasFade _canvasFade;
        [SerializeField]
        private VirtualMouseInput _virtualMouse;
        [SerializeField]
        private InputActionMapValue _virtualMouseMap;
        [SerializeField]
        private PlayerInput _player;
        [SerializeField]
        private InputControlSchemeReference _controlScheme;
        [SerializeField]
        private bool _virtualSyncWithMouse;
        [SerializeField]
        private InputActionValueRef _pointAction;
        [SerializeField]
        private Vector2Value _pointerPosition;
        [SerializeField]
        private BoolValueRef _supportAdminInterface;
        [SerializeField]
        private BoolTarget _blockNavigation;
        /// <summary>
        /// Number of frames after a pairing change during which switch presses are ignored.
        /// </summary>
        [SerializeField]
        private IntValueRef _cooldownFrames = new IntValueRef(2);

        private Action<InputAction> _onVirtualMouseSwitchPerformCallback = null;
        /// <summary>
        /// Each callback is created once and reused, so registration and removal pass the same
        /// delegate instance and nothing is allocated per call.
        /// </summary>
        private Action<InputAction> OnVirtualMouseSwitchPerformCallback => _onVirtualMouseSwitchPerformCallback ??= OnVirtualMouseSwitchPerform;
        private Action<InputAction> _onPointChangeCallback = null;
        private Action<InputAction> OnPointChangeCallback => _onPointChangeCallback ??= OnPointChange;
        private Action<InputAction> _onMousePressCallback = null;
        private Action<InputAction> OnMousePressCallback => _onMousePressCallback ??= OnMousePress;
        private Action _onControlSchemeChangeCallback = null;
        private Action OnControlSchemeChangeCallback => _onControlSchemeChangeCallback ??= OnControlSchemeChange;

        /// <summary>
        /// Frame number from which the switch action is accepted again; 0 means no wait.
        /// </summary>
        private int _cooldown = 0;

        private bool IsEnable
        {
            // Enabled here means the virtual mouse action map is enabled; the component's own
            // enabled state is set separately in ForceSetVirtualMouseToUser.
            get => _virtualMouseMap.SafeIsEnabled();
            set
            {
                Debug.Log($"[VirtualMouse][Frame:{Time.frameCount}]Set IsEnable from {IsEnable} to {value}", this);
                _virtualMouseMap.SafeSetEnable(value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // InitVirtualMouse disables the component and the map first, so the control scheme
            // check that follows turns the cursor off. Each enable therefore starts with the
            // virtual mouse off when _virtualMouse is assigned.
            InitVirtualMouse();
            Register(true);
            OnControlSchemeChange();
        }

        protected override void OnDisable()
        {
            Register(false);
            base.OnDisable();
        }

        /// <summary>
        /// Listeners are added or removed as toggle says, and all three mouse button actions go to
        /// OnMousePress. _virtualMouse must be assigned, since its button actions are read
        /// directly.
        /// </summary>
        private void Register(bool toggle)
        {
            _controlScheme.Listen(this, OnControlSchemeChangeCallback, toggle);
            _pointAction.SafeRegisterPerform(OnPointChangeCallback, toggle: toggle);
            _virtualMouseSwitchAction.SafeRegisterPerform(OnVirtualMouseSwitchPerformCallback, toggle: toggle);
            _virtualMouse.rightButtonAction.action.SafeRegisterPerform(OnMousePressCallback, toggle: toggle);
            _virtualMouse.middleButtonAction.action.SafeRegisterPerform(OnMousePressCallback, toggle: toggle);
            _virtualMouse.leftButtonAction.action.SafeRegisterPerform(OnMousePressCallback, toggle: toggle);
        }

        private void OnVirtualMouseSwitchPerform(InputAction action)
        {
            Debug.Log($"[VirtualMouse][Frame:{Time.frameCount}]OnVirtualMouseSwitch {action.activeControl}", this);
            // Example: a pairing change at frame 100 with a cooldown of 2 sets _cooldown to 102,
            // so presses at frames 100 and 101 are ignored and a press at 102 is accepted.
            if (_cooldown > Time.frameCount)
            {
                return;
            }

            IsEnable = !IsEnable;
            UpdateActivation();
        }

        private void OnPointChange(InputAction action)
        {
            var virtualMouseDevice = _virtualMouse.Safe()?.virtualMouse;
            var inputPosition = action.ReadValue<Vector2>();
            _pointerPosition.SafeSet(inputPosition);
            // Positions from the virtual mouse itself are not fed back to its cursor, so only
            // other devices move it.
            if (action.activeControl is null ||action.activeControl.device == virtualMouseDevice)
            {
                return;
            }

            SyncVirtualPosition(inputPosition);
        }

        private void OnMousePress(InputAction action)
        {
            // Presses are handled only when admin interfaces are supported and the virtual mouse
            // is assigned and on.
            if (!_supportAdminInterface.SafeGetOrDefault())
            {
                return;
            }

            if (!IsEnable || _virtualMouse.IsNull())
            {
                return;
            }

            if (!TryGetIMGUIMouseEvent(action, out var imguiInput))
            {
                return;
            }

            foreach (var adminInterface in BaseAdminInterface.AllActiveAdminInterface)
            {
                if (adminInterface.Active)
                {
                }
            }
        }

        private void SyncVirtualPosition(Vector2 position)
        {
            if (_virtualMouse.IsNull() || _virtualMouse.cursorTransform.IsNull())
            {
                return;
            }
            _virtualMouse.cursorTransform.anchoredPosition = position;
            
            var virtualMouse = _virtualMouse.virtualMouse;
            // The device position is written only when the component is active and its device has
            // been added to the input system, so the device reports the same point as the drawn
            // cursor.
            if (_virtualMouse.isActiveAndEnabled && virtualMouse is not null && virtualMouse.added)
            {
                InputState.Change(virtualMouse.position, position);
            }
        }

        private void OnControlSchemeChange()
        {
            Debug.Log($"[VirtualMouse][Frame:{Time.frameCount}]OnControlSchemeChange {_controlScheme.SafeGetScheme()}", this);
            UpdateActivation();
        }

        private void UpdateActivation()
        {
            // The cursor is shown only if the switch action has a valid control and the map is
            // enabled. For example, a scheme change that leaves the switch action with no valid
            // control hides the cursor while IsEnable stays true.
            bool toggle = _virtualMouseSwitchAction.SafeHasAnyValidControl() && IsEnable;
            _canvasFade.SafeFade(toggle);
            ForceSetVirtualMouseToUser(toggle);
        }

        private void ForceSetVirtualMouseToUser(bool toggle)
        {
            // Navigation is blocked exactly while the virtual mouse is shown.
            _blockNavigation.SafeSetValue(toggle);

            var currentUser = _player.Safe()?.user;
            
            var virtualMouse = _virtualMouse.Safe()?.virtualMouse;
            // An existing device that is not yet in the input system is added before the component
            // is enabled.
            if (virtualMouse is not null && !virtualMouse.added && toggle)
            {
                InputSystem.AddDevice(virtualMouse);
            }
            _virtualMouse.SafeSetEnabled(toggle);
            // Read again because enabling or disabling the component can create or remove its
            // device.
            virtualMouse = _virtualMouse.Safe()?.virtualMouse;

            if (!currentUser.HasValue || virtualMouse is null || !virtualMouse.added)
            {
                return;
            }

            if (virtualMouse.enabled != toggle)
            {
                if (toggle)
                {
                    InputSystem.EnableDevice(virtualMouse);
                }
                else
                {
                    InputSystem.DisableDevice(virtualMouse, keepSendingEvents: false);
                }
            }
            
            // Nothing more happens when the pairing already matches toggle, so the cooldown is set
            // only when a device is actually paired or unpaired.
            if (toggle == currentUser.Value.pairedDevices.Contains(virtualMouse))
            {
                return;
            }

            _cooldown = Time.frameCount + _cooldownFrames;
            if (toggle)
            {
                InputUser.PerformPairingWithDevice(virtualMouse, user: currentUser.Value);
                return;
            }

            if (currentUser.HasValue)
            {
                currentUser.Value.UnpairDevice(virtualMouse);
            }
        }
        
        private void InitVirtualMouse()
        {
            if (_virtualMouse.IsNull())
            {
                return;
            }

            // Clears any pending cooldown so the first switch press after enabling is accepted.
            _cooldown = 0;
            _virtualMouse.SafeSetEnabled(false);
            _virtualMouseMap.SafeSetEnable(false);

            _virtualMouse.cursorGraphic = _virtualMouse.cursorGraphic;
            // Puts the cursor at the last stored pointer position.
            SyncVirtualPosition(_pointerPosition.SafeGetValue());
        }

        private bool TryGetIMGUIMouseEvent(InputAction action, out Event mouseEvent)
        {
            mouseEvent = null;
            if (!TryGetMouseButton(action, out int button))
            {
                return false;
            }

            Vector2 position = _virtualMouse.virtualMouse?.position?.ReadValue() ?? Vector2.zero;
            mouseEvent = new Event(0)
            {
                type = EventType.MouseDown,
                pointerType = PointerType.Mouse,
                button = button,
                mousePosition = position
            };
            
            return true;
        }

        private bool TryGetMouseButton(InputAction action, out int mouseButton)
        {
            // Index 0 goes to the left button action and 1 to the right, as IMGUI numbers them.
            // Any other action gives -1, which is rejected.
            if (action == _virtualMouse.rightButtonAction.action)
            {
                mouseButton = 1;
            }else if (action == _virtualMouse.leftButtonAction.action)
            {
                mouseButton = 0;
            }else if (action == _virtualMouse.middleButtonAction.action)
            {
                // The middle button is 2 in IMGUI's numbering.
                mouseButton = 2;
            }
            else
            {
                mouseButton = -1;
            }

            return mouseButton >= 0;
        }
    }
}
