// Stand-in for UnityEngine.InputSystem.Users.InputUser (Unity's Input System package): users with paired
// devices (moved to lostDevices when removed, back when re-added), an active control scheme and the
// actions associated with them (limited to the paired devices and the scheme's binding group).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Users
{
    public enum InputUserChange
    {
        Added,
        Removed,
        DevicePaired,
        DeviceUnpaired,
        DeviceLost,
        DeviceRegained,
        AccountChanged,
        AccountNameChanged,
        AccountSelectionInProgress,
        AccountSelectionCanceled,
        AccountSelectionComplete,
        ControlSchemeChanged,
        ControlsChanged,
    }

    [Flags]
    public enum InputUserPairingOptions
    {
        None = 0,
        ForcePlatformUserAccountSelection = 1 << 0,
        ForceNoPlatformUserAccountSelection = 1 << 1,
        UnpairCurrentDevicesFromUser = 1 << 3,
    }

    public struct InputUser : IEquatable<InputUser>
    {
        public const uint InvalidId = 0;

        private static readonly List<UserData> s_Users = new List<UserData>();
        private static uint s_NextId = 1;

        private readonly uint _id;

        private InputUser(uint id)
        {
            _id = id;
        }

        public static event Action<InputUser, InputUserChange, InputDevice> onChange;

        public static ReadOnlyArray<InputUser> all => s_Users.Select(u => new InputUser(u.id)).ToArray();

        public bool valid => _id != InvalidId && Data != null;

        public int index
        {
            get
            {
                var id = _id;
                return s_Users.FindIndex(u => u.id == id);
            }
        }

        public uint id => _id;

        public ReadOnlyArray<InputDevice> pairedDevices => Data?.paired.ToArray() ?? new ReadOnlyArray<InputDevice>();

        public ReadOnlyArray<InputDevice> lostDevices => Data?.lost.ToArray() ?? new ReadOnlyArray<InputDevice>();

        public InputControlScheme? controlScheme => Data?.scheme;

        public IInputActionCollection actions => Data?.actions;

        private UserData Data
        {
            get
            {
                var id = _id;
                return id == InvalidId ? null : s_Users.FirstOrDefault(u => u.id == id);
            }
        }

        // Pairs the device with the user, creating a new user when `user` is not valid.
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default,
            InputUserPairingOptions options = InputUserPairingOptions.None)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (!user.valid)
            {
                var data = new UserData(s_NextId++);
                s_Users.Add(data);
                user = new InputUser(data.id);
                Raise(user, InputUserChange.Added, null);
            }
            // Only UnpairCurrentDevicesFromUser has any effect in this stub. The account-selection
            // flags are ignored, whereas the package uses them to start or skip platform user
            // account selection on platforms that support it.
            if ((options & InputUserPairingOptions.UnpairCurrentDevicesFromUser) != 0)
            {
                foreach (var paired in user.Data.paired.ToArray())
                {
                    if (paired != device)
                    {
                        user.UnpairDevice(paired);
                    }
                }
            }
            var userData = user.Data;
            if (!userData.paired.Contains(device))
            {
                userData.lost.Remove(device);
                userData.paired.Add(device);
                userData.UpdateActionDevices();
                Raise(user, InputUserChange.DevicePaired, device);
            }
            return user;
        }

        public static InputUser? FindUserPairedToDevice(InputDevice device)
        {
            var data = s_Users.FirstOrDefault(u => u.paired.Contains(device));
            return data != null ? new InputUser(data.id) : (InputUser?)null;
        }

        /// <summary>
        /// This stub always returns null, so no user is ever found by account. The package instead
        /// looks up the user whose platform account handle matches.
        /// </summary>
        public static InputUser? FindUserByAccount(object platformUserAccountHandle) => null;

        public void UnpairDevice(InputDevice device)
        {
            var data = Data;
            if (data == null || device == null)
            {
                return;
            }
            if (data.paired.Remove(device) || data.lost.Remove(device))
            {
                data.UpdateActionDevices();
                Raise(this, InputUserChange.DeviceUnpaired, device);
            }
        }

        public void UnpairDevices()
        {
            var data = Data;
            if (data == null)
            {
                return;
            }
            foreach (var device in data.paired.Concat(data.lost).ToArray())
            {
                UnpairDevice(device);
            }
        }

        public void UnpairDevicesAndRemoveUser()
        {
            var data = Data;
            if (data == null)
            {
                return;
            }
            UnpairDevices();
            s_Users.Remove(data);
            Raise(this, InputUserChange.Removed, null);
        }

        public void AssociateActionsWithUser(IInputActionCollection actions)
        {
            var data = Data;
            if (data == null)
            {
                throw new InvalidOperationException("User is not valid");
            }
            if (data.actions == actions)
            {
                return;
            }
            if (data.actions != null)
            {
                data.actions.devices = null;
                data.actions.bindingMask = null;
            }
            data.actions = actions;
            data.UpdateActionDevices();
            data.UpdateActionMask();
            Raise(this, InputUserChange.ControlsChanged, null);
        }

        public ControlSchemeChangeSyntax ActivateControlScheme(string schemeName)
        {
            var data = Data;
            if (data == null)
            {
                throw new InvalidOperationException("User is not valid");
            }
            InputControlScheme? scheme = null;
            if (!string.IsNullOrEmpty(schemeName))
            {
                scheme = data.actions?.controlSchemes.FirstOrDefault(s => string.Equals(s.name, schemeName, StringComparison.OrdinalIgnoreCase));
                if (!scheme.HasValue || scheme.Value.name == null)
                {
                    throw new ArgumentException($"Cannot find control scheme '{schemeName}' in actions of user {this}", nameof(schemeName));
                }
            }
            return ActivateControlScheme(scheme);
        }

        public ControlSchemeChangeSyntax ActivateControlScheme(InputControlScheme scheme) => ActivateControlScheme((InputControlScheme?)scheme);

        private ControlSchemeChangeSyntax ActivateControlScheme(InputControlScheme? scheme)
        {
            var data = Data;
            if (data.scheme != scheme)
            {
                data.scheme = scheme;
                data.UpdateActionMask();
                Raise(this, InputUserChange.ControlSchemeChanged, null);
            }
            return new ControlSchemeChangeSyntax(this);
        }

        public bool Equals(InputUser other) => _id == other._id;

        public override bool Equals(object obj) => obj is InputUser other && Equals(other);

        public override int GetHashCode() => (int)_id;

        public static bool operator ==(InputUser left, InputUser right) => left._id == right._id;

        public static bool operator !=(InputUser left, InputUser right) => left._id != right._id;

        public override string ToString() => valid ? $"User #{index}" : "<Invalid>";

        internal static void OnDeviceAdded(InputDevice device)
        {
            foreach (var data in s_Users.ToArray())
            {
                if (data.lost.Remove(device))
                {
                    data.paired.Add(device);
                    data.UpdateActionDevices();
                    Raise(new InputUser(data.id), InputUserChange.DeviceRegained, device);
                }
            }
        }

        internal static void OnDeviceRemoved(InputDevice device)
        {
            foreach (var data in s_Users.ToArray())
            {
                if (data.paired.Remove(device))
                {
                    data.lost.Add(device);
                    data.UpdateActionDevices();
                    Raise(new InputUser(data.id), InputUserChange.DeviceLost, device);
                }
            }
        }

        internal static void ResetStandIn()
        {
            s_Users.Clear();
        }

        private static void Raise(InputUser user, InputUserChange change, InputDevice device)
        {
            var handlers = onChange;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<InputUser, InputUserChange, InputDevice> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(user, change, device);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public struct ControlSchemeChangeSyntax
        {
            private readonly InputUser _user;

            internal ControlSchemeChangeSyntax(InputUser user)
            {
                _user = user;
            }

            // Pairs the devices the scheme needs that are not paired to any user yet.
            public ControlSchemeChangeSyntax AndPairRemainingDevices()
            {
                var scheme = _user.controlScheme;
                if (!scheme.HasValue)
                {
                    return this;
                }
                var free = InputSystem.s_Devices.Where(d => !FindUserPairedToDevice(d).HasValue);
                var picked = new List<InputDevice>(_user.pairedDevices);
                scheme.Value.TryPickDevices(free, null, picked);
                foreach (var device in picked)
                {
                    PerformPairingWithDevice(device, _user);
                }
                return this;
            }
        }

        private sealed class UserData
        {
            public readonly uint id;
            public readonly List<InputDevice> paired = new List<InputDevice>();
            public readonly List<InputDevice> lost = new List<InputDevice>();
            public InputControlScheme? scheme;
            public IInputActionCollection actions;

            public UserData(uint id)
            {
                this.id = id;
            }

            public void UpdateActionDevices()
            {
                if (actions != null)
                {
                    actions.devices = paired.ToArray();
                }
            }

            public void UpdateActionMask()
            {
                if (actions != null)
                {
                    actions.bindingMask = scheme.HasValue ? InputBinding.MaskByGroup(scheme.Value.bindingGroup) : (InputBinding?)null;
                }
            }
        }
    }
}
