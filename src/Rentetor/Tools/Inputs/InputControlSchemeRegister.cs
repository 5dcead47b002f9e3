/*
 * Tracks the PlayerInput's current control scheme and whether a pointer is available, and
 * publishes both to shared targets. Register subscribes to the global device-change event and to
 * the player's controls-changed, device-lost and device-regained events. It then runs the
 * controls-changed handler once, so the targets hold current values before any event arrives. On a
 * controls change, the current scheme name is looked up in the player's action asset and a new
 * InputControlSchemeRef, or null, is stored in _currentScheme. The handlers can also log a
 * snapshot of connected, disconnected, paired and lost devices.
 */
using System;
using System.Text;
using Rentetor.Tools.GUI;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;
using Values;
using DeviceChange = UnityEngine.InputSystem.InputDeviceChange;

namespace Rentetor.Tools.Inputs
{
    internal class InputControlSchemeRegister : ARegisterBehaviour
    {
        #region Serialized Fields
        /// <summary>
        /// Logging is on by default; LogDevices also requires the Unity logger to allow Log
        /// messages.
        /// </summary>
        [SerializeField] private BoolValueRef _logDevices =
            new(true);

        [SerializeField] private PlayerInput _player;
        [SerializeField] private InputControlSchemeReference _currentScheme;
        [SerializeField] private BoolTarget _hasAnyPointer;
        [SerializeField] private BoolTarget _hasAnyKeyboard;
        #endregion
        protected override void Register(bool toggle)
        {
            if (toggle)
            {
                InputSystem.onDeviceChange += InputSystem_OnDeviceChange;
                _player.onControlsChanged += Player_OnControlsChanged;
                _player.onDeviceRegained += Player_OnDeviceRegained; 
                _player.onDeviceLost += Player_OnDeviceLost;
                Player_OnControlsChanged(_player);
            }
            else
            {
                _player.onDeviceLost -= Player_OnDeviceLost;
                _player.onDeviceRegained -= Player_OnDeviceRegained;
                _player.onControlsChanged -= Player_OnControlsChanged;
                // Handlers are removed in the reverse order of their subscription.
                InputSystem.onDeviceChange -= InputSystem_OnDeviceChange;
            }
        }

        /// <summary>
        /// Device changes are ignored entirely, logging included, while the application lacks
        /// focus. Only Pointer devices trigger CheckDevices.
        /// </summary>
        private void InputSystem_OnDeviceChange(InputDevice device, DeviceChange change)
        {
            if (!Application.isFocused)
            {
                return;
            }

            LogDevices(_player, $"OnDeviceChange({device}) {change}");

            if (device is not Pointer)
            {
                return;
            }

            CheckDevices();
        }

        private void Player_OnDeviceLost(PlayerInput player)
        {
            LogDevices(player, "OnDeviceLost");
        }

        private void Player_OnDeviceRegained(PlayerInput player)
        {
            LogDevices(player, "OnDeviceRegained");
        }

        private void Player_OnControlsChanged(PlayerInput player)
        {
            LogDevices(player, "OnControlsChanged");
            CheckDevices();
            
            var inputAsset = player.actions;
            var schemeName = player.currentControlScheme;

            // The scheme is null when the player has no actions asset or no current scheme name,
            // or when FindControlScheme does not find that name.
            var scheme = inputAsset != null && schemeName != null
                ? inputAsset.FindControlScheme(schemeName)
                : null;

            if (!scheme.HasValue)
            {
                _currentScheme.SafeSetObject(null);
                return;
            }
            
            // The wrapper carries the asset, so the scheme can be resolved again by name later.
            InputControlSchemeRef value = new InputControlSchemeRef(inputAsset, scheme);
            _currentScheme.SafeSetObject(value);
        }

        private void CheckDevices()
        {
            // GetDevice<Pointer> returns the most recently used or added pointer, or null. The
            // flag is true only when that device is both added and enabled.
            var pointer = InputSystem.GetDevice<Pointer>();
            _hasAnyPointer.SafeSetValue(pointer != null && pointer.added && pointer.enabled);
        }

        /// <summary>
        /// The message starts with "[objectName]" and the event text, followed by device lists;
        /// user details are added only when the player's user is valid.
        /// </summary>
        private void LogDevices(PlayerInput player, string log)
        {
            if (!_logDevices || !Debug.unityLogger.IsLogTypeAllowed(LogType.Log))
            {
                return;
            }
            
            using (PoolableStringBuilder.Pool(out var builder))
            {
                builder.Append('[').Append(name).Append(']').AppendLine(log);
                
                AppendLineDevices(builder, "Connected Devices", InputSystem.devices);
                AppendLineDevices(builder, "Disconnected Devices", InputSystem.disconnectedDevices);

                if (player.IsNotNull())
                {
                    if (player.user.valid)
                    {
                        var user = player.user;
                        builder.Append($"User[{user.index}] id:\"{user.id}\" scheme:\"{user.controlScheme}\"")
                            .AppendLine();
                        
                        AppendLineDevices(builder, "Paired Devices", user.pairedDevices);
                        AppendLineDevices(builder, "Lost Devices", user.lostDevices);
                    }
                }


                Debug.Log(builder, this);
            }
        }

        /// <summary>
        /// Writes a line such as "Paired Devices[2]", then each device on its own tab-indented
        /// line; an empty list leaves only the count line.
        /// </summary>
        private static StringBuilder AppendLineDevices(StringBuilder builder, string label, ReadOnlyArray<InputDevice> devices)
        {
            builder.Append(label).Append('[').Append(devices.Count).Append(']');
            if (!devices.IsNullOrEmpty())
            {
                builder.Append("\n\t").AppendJoin("\n\t", devices);
            }

            return builder.AppendLine();
        }
    }
}
