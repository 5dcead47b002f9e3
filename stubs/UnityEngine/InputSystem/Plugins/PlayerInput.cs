// Stand-in for UnityEngine.InputSystem.PlayerInput (Unity's Input System package): on enable it makes an
// InputUser, pairs the devices of the default (or first usable) control scheme, or every bound device when
// the asset has no schemes, limits the actions to them and enables the default action map. A single
// player switches scheme when an unpaired device is used on a bound control. The C# events
// (onControlsChanged, onDeviceLost, onDeviceRegained, onActionTriggered) are always raised.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications
    {
        SendMessages,
        BroadcastMessages,
        InvokeUnityEvents,
        InvokeCSharpEvents,
    }

    public class PlayerInput : MonoBehaviour
    {
        private static readonly List<PlayerInput> s_All = new List<PlayerInput>();

        [SerializeField] internal InputActionAsset m_Actions;
        [SerializeField] internal string m_DefaultControlScheme;
        [SerializeField] internal string m_DefaultActionMap;
        [SerializeField] internal bool m_NeverAutoSwitchControlSchemes;
        [SerializeField] internal InputSystemUIInputModule m_UIInputModule;
        /// <summary>
        /// Unity's PlayerInput defaults to SendMessages; this stub defaults to InvokeCSharpEvents.
        /// </summary>
        [SerializeField] internal PlayerNotifications m_NotificationBehavior = PlayerNotifications.InvokeCSharpEvents;

        [NonSerialized] private InputUser _user;
        [NonSerialized] private InputActionMap _currentActionMap;
        [NonSerialized] private bool _inputActive;
        [NonSerialized] private bool _setUp;
        [NonSerialized] private int _playerIndex = -1;
        [NonSerialized] private Action<InputAction.CallbackContext> _relayActionTriggered;
        [NonSerialized] private Action<InputUser, InputUserChange, InputDevice> _onUserChange;
        [NonSerialized] private Action<InputDevice, InputDeviceChange> _onDeviceChange;

        public event Action<InputAction.CallbackContext> onActionTriggered;

        public event Action<PlayerInput> onDeviceLost;

        public event Action<PlayerInput> onDeviceRegained;

        public event Action<PlayerInput> onControlsChanged;

        public static ReadOnlyArray<PlayerInput> all => s_All.ToArray();

        public static bool isSinglePlayer => s_All.Count <= 1;

        public InputActionAsset actions
        {
            get => m_Actions;
            set
            {
                if (m_Actions == value)
                {
                    return;
                }
                if (_setUp)
                {
                    TearDown();
                    // All players here share the assigned asset itself, and TearDown later clears
                    // its devices and bindingMask. Unity gives each additional player that uses an
                    // asset already in use its own copy.
                    m_Actions = value;
                    SetUp();
                }
                else
                {
                    m_Actions = value;
                }
            }
        }

        public string currentControlScheme => _user.valid ? _user.controlScheme?.name : null;

        public string defaultControlScheme
        {
            get => m_DefaultControlScheme;
            set => m_DefaultControlScheme = value;
        }

        public string defaultActionMap
        {
            get => m_DefaultActionMap;
            set => m_DefaultActionMap = value;
        }

        public bool neverAutoSwitchControlSchemes
        {
            get => m_NeverAutoSwitchControlSchemes;
            set => m_NeverAutoSwitchControlSchemes = value;
        }

        public PlayerNotifications notificationBehavior
        {
            get => m_NotificationBehavior;
            set => m_NotificationBehavior = value;
        }

        public InputActionMap currentActionMap
        {
            get => _currentActionMap;
            set
            {
                var old = _currentActionMap;
                _currentActionMap = null;
                old?.Disable();
                _currentActionMap = value;
                if (_inputActive)
                {
                    value?.Enable();
                }
            }
        }

        public int playerIndex => _playerIndex;

        public InputUser user => _user;

        public ReadOnlyArray<InputDevice> devices => _user.valid ? _user.pairedDevices : new ReadOnlyArray<InputDevice>();

        public bool inputIsActive => _inputActive;

        public bool hasMissingRequiredDevices => _user.valid && _user.lostDevices.Count > 0;

        /// <summary>
        /// This stub only stores the module. Unity's PlayerInput also hands its actions asset to
        /// the assigned UI input module when it sets up.
        /// </summary>
        public InputSystemUIInputModule uiInputModule
        {
            get => m_UIInputModule;
            set => m_UIInputModule = value;
        }

        public static PlayerInput GetPlayerByIndex(int playerIndex) => s_All.FirstOrDefault(p => p._playerIndex == playerIndex);

        public static PlayerInput FindFirstPairedToDevice(InputDevice device) => s_All.FirstOrDefault(p => p._user.valid && p._user.pairedDevices.Contains(device));

        public void ActivateInput()
        {
            _inputActive = true;
            if (_currentActionMap == null && m_Actions != null && !string.IsNullOrEmpty(m_DefaultActionMap))
            {
                _currentActionMap = m_Actions.FindActionMap(m_DefaultActionMap);
            }
            _currentActionMap?.Enable();
        }

        public void DeactivateInput()
        {
            _currentActionMap?.Disable();
            _inputActive = false;
        }

        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            if (m_Actions == null)
            {
                throw new InvalidOperationException($"PlayerInput '{name}' has no actions");
            }
            currentActionMap = m_Actions.FindActionMap(mapNameOrId, true);
        }

        // Switches to the first control scheme that works with the given devices.
        public bool SwitchCurrentControlScheme(params InputDevice[] devices)
        {
            if (m_Actions == null || devices == null || devices.Length == 0)
            {
                return false;
            }
            foreach (var scheme in m_Actions.controlSchemes)
            {
                if (devices.All(scheme.SupportsDevice))
                {
                    SwitchCurrentControlScheme(scheme.name, devices);
                    return true;
                }
            }
            return false;
        }

        public void SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            if (m_Actions == null)
            {
                throw new InvalidOperationException($"PlayerInput '{name}' has no actions");
            }
            var scheme = m_Actions.FindControlScheme(controlScheme);
            if (!scheme.HasValue)
            {
                throw new ArgumentException($"Cannot find control scheme '{controlScheme}' in '{m_Actions}'", nameof(controlScheme));
            }
            var picked = new List<InputDevice>(devices ?? Array.Empty<InputDevice>());
            scheme.Value.TryPickDevices(FreeDevices(), picked.FirstOrDefault(), picked);
            PairDevices(picked);
            if (_user.valid)
            {
                _user.ActivateControlScheme(scheme.Value);
            }
            RaiseControlsChanged();
        }

        protected virtual void OnEnable()
        {
            if (!s_All.Contains(this))
            {
                s_All.Add(this);
            }
            _playerIndex = NextPlayerIndex();
            SetUp();
        }

        protected virtual void OnDisable()
        {
            TearDown();
            s_All.Remove(this);
            _playerIndex = -1;
        }

        /// <summary>
        /// Unity's PlayerInput bases auto-switching on InputUser.onUnpairedDeviceUsed. Here, other
        /// stub code must call this method, and it does nothing unless exactly one PlayerInput is
        /// registered.
        /// </summary>
        internal static void OnDeviceActivity(InputDevice device)
        {
            if (s_All.Count != 1)
            {
                return;
            }
            var player = s_All[0];
            if (player == null || !player._setUp)
            {
                return;
            }
            player.AutoSwitch(device);
        }

        internal static void ResetStandIn()
        {
            s_All.Clear();
        }

        private void SetUp()
        {
            if (_setUp)
            {
                return;
            }
            _setUp = true;
            _onUserChange = _onUserChange ?? OnUserChange;
            _onDeviceChange = _onDeviceChange ?? OnDeviceChange;
            _relayActionTriggered = _relayActionTriggered ?? RelayActionTriggered;
            InputUser.onChange += _onUserChange;
            InputSystem.onDeviceChange += _onDeviceChange;
            if (m_Actions == null)
            {
                return;
            }
            foreach (var map in m_Actions.actionMaps)
            {
                map.actionTriggered += _relayActionTriggered;
            }
            PairInitialDevices();
            ActivateInput();
        }

        private void TearDown()
        {
            if (!_setUp)
            {
                return;
            }
            DeactivateInput();
            _currentActionMap = null;
            InputUser.onChange -= _onUserChange;
            InputSystem.onDeviceChange -= _onDeviceChange;
            if (m_Actions != null)
            {
                foreach (var map in m_Actions.actionMaps)
                {
                    map.actionTriggered -= _relayActionTriggered;
                }
            }
            if (_user.valid)
            {
                _user.UnpairDevicesAndRemoveUser();
            }
            _user = default;
            if (m_Actions != null)
            {
                m_Actions.devices = null;
                m_Actions.bindingMask = null;
            }
            _setUp = false;
        }

        private void PairInitialDevices()
        {
            var schemes = m_Actions.controlSchemes;
            if (schemes.Count == 0)
            {
                PairDevices(FreeDevices().Where(HasBindingsFor).ToList());
                return;
            }
            var ordered = schemes.OrderBy(s => string.Equals(s.name, m_DefaultControlScheme, StringComparison.OrdinalIgnoreCase) ? 0 : 1).ToList();
            var favored = FreeDevices().OrderByDescending(d => d.lastUpdateTime).FirstOrDefault();
            foreach (var scheme in ordered)
            {
                var picked = new List<InputDevice>();
                if (scheme.TryPickDevices(FreeDevices(), favored, picked) && picked.Count > 0)
                {
                    PairDevices(picked);
                    _user.ActivateControlScheme(scheme);
                    return;
                }
            }
        }

        private void PairDevices(List<InputDevice> devices)
        {
            if (_user.valid)
            {
                foreach (var paired in _user.pairedDevices.ToArray().Concat(_user.lostDevices.ToArray()))
                {
                    if (!devices.Contains(paired))
                    {
                        _user.UnpairDevice(paired);
                    }
                }
            }
            foreach (var device in devices)
            {
                _user = InputUser.PerformPairingWithDevice(device, _user);
            }
            if (_user.valid && m_Actions != null && _user.actions != (IInputActionCollection)m_Actions)
            {
                _user.AssociateActionsWithUser(m_Actions);
            }
        }

        private IEnumerable<InputDevice> FreeDevices()
        {
            return InputSystem.s_Devices.Where(d =>
            {
                var owner = InputUser.FindUserPairedToDevice(d);
                return !owner.HasValue || owner.Value == _user;
            }).ToList();
        }

        private bool HasBindingsFor(InputDevice device)
        {
            foreach (var binding in m_Actions.bindings)
            {
                if (!binding.isComposite && !string.IsNullOrEmpty(binding.effectivePath) && InputControlPath.TryFindControl(device, binding.effectivePath) != null)
                {
                    return true;
                }
            }
            return false;
        }

        // A single player moves to the scheme of an unpaired device whose bound control was actuated.
        private void AutoSwitch(InputDevice device)
        {
            if (m_NeverAutoSwitchControlSchemes || m_Actions == null || m_Actions.controlSchemes.Count == 0)
            {
                return;
            }
            if (_user.valid && _user.pairedDevices.Contains(device))
            {
                return;
            }
            var owner = InputUser.FindUserPairedToDevice(device);
            if (owner.HasValue && owner.Value != _user)
            {
                return;
            }
            if (!HasActuatedBoundControl(device))
            {
                return;
            }
            var scheme = InputControlScheme.FindControlSchemeForDevice(device, m_Actions.controlSchemes);
            if (!scheme.HasValue)
            {
                return;
            }
            SwitchCurrentControlScheme(scheme.Value.name, device);
        }

        private bool HasActuatedBoundControl(InputDevice device)
        {
            foreach (var binding in m_Actions.bindings)
            {
                if (binding.isComposite || string.IsNullOrEmpty(binding.effectivePath))
                {
                    continue;
                }
                foreach (var control in InputControlPath.TryFindControls(device, binding.effectivePath))
                {
                    if (!control.noisy && !control.synthetic && control.IsActuated())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnUserChange(InputUser user, InputUserChange change, InputDevice device)
        {
            if (!_user.valid || user != _user)
            {
                return;
            }
            switch (change)
            {
                case InputUserChange.DeviceLost:
                    Raise(onDeviceLost);
                    RaiseControlsChanged();
                    break;
                case InputUserChange.DeviceRegained:
                    Raise(onDeviceRegained);
                    RaiseControlsChanged();
                    break;
            }
        }

        private void OnDeviceChange(InputDevice device, InputDeviceChange change)
        {
            if (change != InputDeviceChange.Added || m_Actions == null)
            {
                return;
            }
            if (_user.valid && (_user.pairedDevices.Contains(device) || InputUser.FindUserPairedToDevice(device).HasValue))
            {
                return;
            }
            if (m_Actions.controlSchemes.Count == 0)
            {
                if (HasBindingsFor(device))
                {
                    _user = InputUser.PerformPairingWithDevice(device, _user);
                    if (_user.actions != (IInputActionCollection)m_Actions)
                    {
                        _user.AssociateActionsWithUser(m_Actions);
                    }
                    RaiseControlsChanged();
                }
                return;
            }
            if (!_user.valid || _user.pairedDevices.Count == 0)
            {
                PairInitialDevices();
                if (_user.valid && _user.pairedDevices.Count > 0)
                {
                    RaiseControlsChanged();
                }
            }
        }

        private void RelayActionTriggered(InputAction.CallbackContext context)
        {
            var handlers = onActionTriggered;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<InputAction.CallbackContext> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(context);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void RaiseControlsChanged() => Raise(onControlsChanged);

        private void Raise(Action<PlayerInput> handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action<PlayerInput> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static int NextPlayerIndex()
        {
            var index = 0;
            while (s_All.Any(p => p._playerIndex == index))
            {
                index++;
            }
            return index;
        }
    }
}
