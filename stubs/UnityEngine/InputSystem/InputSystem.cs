// Stand-in for UnityEngine.InputSystem.InputSystem (Unity's Input System package): devices, settings,
// control lookup, the device/action change events and the input update. The host runs one input update
// per frame before Update (see StandInInputDriver.cs); input is given with StandIn.InputDriver.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Reconnected,
        Enabled,
        Disabled,
        UsageChanged,
        ConfigurationChanged,
        SoftReset,
        HardReset,
    }

    public static class InputSystem
    {
        internal static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        internal static readonly List<InputDevice> s_DisconnectedDevices = new List<InputDevice>();
        internal static readonly List<InputDevice> s_UnsupportedDevices = new List<InputDevice>();
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();
        internal static readonly HashSet<InputAction> s_ResolvedActions = new HashSet<InputAction>();
        internal static readonly Queue<(InputControl control, object value)> s_EventQueue = new Queue<(InputControl, object)>();
        internal static uint s_UpdateCount;

        private static readonly Dictionary<string, Type> s_Layouts = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "InputDevice", typeof(InputDevice) },
            { "Keyboard", typeof(Keyboard) },
            { "Pointer", typeof(Pointer) },
            { "Mouse", typeof(Mouse) },
            { "Gamepad", typeof(Gamepad) },
        };
        private static readonly Dictionary<string, InputDevice> s_Templates = new Dictionary<string, InputDevice>(StringComparer.OrdinalIgnoreCase);
        private static InputSettings s_Settings;
        private static int s_NextDeviceId = 1;
        private static bool s_InUpdate;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static event Action<object, InputActionChange> onActionChange;

        public static event Action onBeforeUpdate;

        public static event Action onAfterUpdate;

        public static event Action onSettingsChange;

        public static ReadOnlyArray<InputDevice> devices => s_Devices.ToArray();

        public static ReadOnlyArray<InputDevice> disconnectedDevices => s_DisconnectedDevices.ToArray();

        public static InputSettings settings
        {
            get
            {
                if (s_Settings == null)
                {
                    s_Settings = ScriptableObject.CreateInstance<InputSettings>();
                }
                return s_Settings;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }
                if (value == s_Settings)
                {
                    return;
                }
                s_Settings = value;
                OnSupportedDevicesChanged();
                RaiseSafely(onSettingsChange);
            }
        }

        // Input time: the host's unscaled clock.
        internal static double CurrentTime => Time.unscaledTimeAsDouble;

        /// <summary>
        /// Only the name-to-type mapping is recorded. Controls still come from the type's
        /// constructor, not from InputControl attributes as in the package.
        /// </summary>
        public static void RegisterLayout<T>(string name = null) where T : InputControl
        {
            s_Layouts[name ?? typeof(T).Name] = typeof(T);
        }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice
        {
            var device = (TDevice)Activator.CreateInstance(typeof(TDevice), true);
            if (!string.IsNullOrEmpty(name))
            {
                device.m_Name = name;
            }
            AddDevice(device);
            return device;
        }

        public static InputDevice AddDevice(string layout, string name = null, string variants = null)
        {
            if (string.IsNullOrEmpty(layout) || !s_Layouts.TryGetValue(layout, out var type) || !typeof(InputDevice).IsAssignableFrom(type))
            {
                throw new ArgumentException($"Cannot find device layout '{layout}'", nameof(layout));
            }
            var device = (InputDevice)Activator.CreateInstance(type, true);
            if (!string.IsNullOrEmpty(name))
            {
                device.m_Name = name;
            }
            AddDevice(device);
            return device;
        }

        // Adds a new device, or puts back one that was removed.
        public static void AddDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (device.added)
            {
                return;
            }
            s_DisconnectedDevices.Remove(device);
            if (!IsSupported(device))
            {
                if (!s_UnsupportedDevices.Contains(device))
                {
                    s_UnsupportedDevices.Add(device);
                }
                return;
            }
            AddDeviceInternal(device, InputDeviceChange.Added);
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            s_UnsupportedDevices.Remove(device);
            RemoveDeviceInternal(device, InputDeviceChange.Removed);
        }

        public static void EnableDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (device.m_Enabled)
            {
                return;
            }
            device.m_Enabled = true;
            RaiseDeviceChange(device, InputDeviceChange.Enabled);
        }

        // A disabled device gets no input; its controls go back to their defaults.
        public static void DisableDevice(InputDevice device, bool keepSendingEvents = false)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (!device.m_Enabled)
            {
                return;
            }
            device.m_Enabled = false;
            device.ResetToDefault();
            if (device.added)
            {
                OnDeviceStateChanged(device, false);
            }
            RaiseDeviceChange(device, InputDeviceChange.Disabled);
        }

        // The device of that type that was used or added last.
        public static TDevice GetDevice<TDevice>() where TDevice : InputDevice => InputDevice.MostRecent<TDevice>(s_Devices);

        public static InputDevice GetDevice(string nameOrLayout)
        {
            foreach (var device in s_Devices)
            {
                if (string.Equals(device.name, nameOrLayout, StringComparison.OrdinalIgnoreCase))
                {
                    return device;
                }
            }
            foreach (var device in s_Devices)
            {
                if (IsLayoutBasedOn(device, nameOrLayout))
                {
                    return device;
                }
            }
            return null;
        }

        public static InputDevice GetDeviceById(int deviceId) => s_Devices.FirstOrDefault(d => d.m_DeviceId == deviceId);

        public static InputControl FindControl(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            foreach (var device in s_Devices)
            {
                var control = InputControlPath.TryFindControl(device, path);
                if (control != null)
                {
                    return control;
                }
            }
            return null;
        }

        public static InputControlList<InputControl> FindControls(string path)
        {
            var list = new InputControlList<InputControl>(Unity.Collections.Allocator.Temp);
            if (string.IsNullOrEmpty(path))
            {
                return list;
            }
            foreach (var device in s_Devices)
            {
                InputControlPath.TryFindControls(device, path, 0, ref list);
            }
            return list;
        }

        // Runs an input update now: onBeforeUpdate, queued input (StandIn.InputDriver), hold/tap
        // timeouts, onAfterUpdate. The host also runs one every frame before Update.
        public static void Update()
        {
            RunUpdate();
        }

        internal static void RunUpdate()
        {
            if (s_InUpdate)
            {
                return;
            }
            s_InUpdate = true;
            try
            {
                s_UpdateCount++;
                RaiseSafely(onBeforeUpdate);
                foreach (var action in s_EnabledActions.ToArray())
                {
                    action.RunInitialStateCheck();
                }
                ProcessTimeouts();
                while (s_EventQueue.Count > 0)
                {
                    var (control, value) = s_EventQueue.Dequeue();
                    ApplyEvent(control, value);
                }
                ProcessTimeouts();
                RaiseSafely(onAfterUpdate);
            }
            finally
            {
                s_InUpdate = false;
            }
        }

        internal static void QueueValue(InputControl control, object value)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            if (control is InputDevice)
            {
                throw new ArgumentException("Give a control of the device, not the device itself", nameof(control));
            }
            s_EventQueue.Enqueue((control, value));
        }

        // Writes a value straight into a control and lets actions react, as InputState.Change does.
        internal static void ChangeNow(InputControl control, object value)
        {
            control.WriteValueFromObject(value);
            var device = control.device;
            device.m_LastUpdateTime = CurrentTime;
            device.m_LastUpdateCount = s_UpdateCount;
            if (device.added)
            {
                OnDeviceStateChanged(device, true);
            }
        }

        internal static void Disconnect(InputDevice device)
        {
            if (!device.added)
            {
                return;
            }
            RemoveDeviceInternal(device, InputDeviceChange.Disconnected);
            if (!s_DisconnectedDevices.Contains(device))
            {
                s_DisconnectedDevices.Add(device);
            }
        }

        internal static void Reconnect(InputDevice device)
        {
            if (device.added)
            {
                return;
            }
            s_DisconnectedDevices.Remove(device);
            AddDeviceInternal(device, InputDeviceChange.Reconnected);
        }

        internal static void NotifyActionChange(object actionOrMapOrAsset, InputActionChange change)
        {
            var handlers = onActionChange;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<object, InputActionChange> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(actionOrMapOrAsset, change);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Re-resolves the controls of the given actions (those resolved before), telling each owner
        // (asset, map or lone action) BoundControlsAboutToChange before and BoundControlsChanged after.
        internal static void ReresolveActions(IEnumerable<InputAction> actions)
        {
            var list = actions.Where(a => a != null && a.m_Resolved).Distinct().ToList();
            if (list.Count == 0)
            {
                return;
            }
            var owners = list.Select(a => a.Owner).Distinct().ToList();
            foreach (var owner in owners)
            {
                NotifyActionChange(owner, InputActionChange.BoundControlsAboutToChange);
            }
            foreach (var action in list)
            {
                action.Resolve();
            }
            foreach (var owner in owners)
            {
                NotifyActionChange(owner, InputActionChange.BoundControlsChanged);
            }
        }

        /// <summary>
        /// Layouts match here in three ways: by the control's own layout string, by a type
        /// registered under that name that the control is an instance of, or by the name of its
        /// class or any base class with a trailing "Control" dropped (ButtonControl matches
        /// "Button"). The package instead walks its registry of layouts and their base layouts. So
        /// a layout whose name differs from its C# type, or one that has no type, can match there
        /// but not here.
        /// </summary>
        internal static bool IsLayoutBasedOn(InputControl control, string layout)
        {
            if (string.IsNullOrEmpty(layout))
            {
                return true;
            }
            if (string.Equals(control.m_Layout, layout, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (s_Layouts.TryGetValue(layout, out var registered) && registered.IsInstanceOfType(control))
            {
                return true;
            }
            for (var type = control.GetType(); type != null && type != typeof(InputControl) && type != typeof(object); type = type.BaseType)
            {
                var name = type.Name;
                if (name.EndsWith("Control", StringComparison.Ordinal) && name.Length > "Control".Length)
                {
                    name = name.Substring(0, name.Length - "Control".Length);
                }
                if (string.Equals(name, layout, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // A device of the layout that is never added, to look up control names and display names.
        internal static InputDevice GetLayoutTemplate(string layout)
        {
            if (string.IsNullOrEmpty(layout))
            {
                return null;
            }
            if (s_Templates.TryGetValue(layout, out var template))
            {
                return template;
            }
            if (s_Layouts.TryGetValue(layout, out var type) && typeof(InputDevice).IsAssignableFrom(type))
            {
                template = (InputDevice)Activator.CreateInstance(type, true);
            }
            s_Templates[layout] = template;
            return template;
        }

        internal static void OnSupportedDevicesChanged()
        {
            foreach (var device in s_Devices.ToArray())
            {
                if (!IsSupported(device))
                {
                    RemoveDeviceInternal(device, InputDeviceChange.Removed);
                    s_UnsupportedDevices.Add(device);
                }
            }
            foreach (var device in s_UnsupportedDevices.ToArray())
            {
                if (IsSupported(device))
                {
                    s_UnsupportedDevices.Remove(device);
                    AddDeviceInternal(device, InputDeviceChange.Added);
                }
            }
        }

        // Called by the host's Reset: drops devices, users, queued input and action state (event
        // subscriptions stay, as the project's static code keeps its own state across resets).
        internal static void ResetStandIn()
        {
            foreach (var action in s_EnabledActions.ToArray())
            {
                action.ResetStandIn();
            }
            foreach (var action in s_ResolvedActions.ToArray())
            {
                action.ResetStandIn();
            }
            s_EnabledActions.Clear();
            s_ResolvedActions.Clear();
            s_EventQueue.Clear();
            s_Devices.Clear();
            s_DisconnectedDevices.Clear();
            s_UnsupportedDevices.Clear();
            Keyboard.ResetCurrent();
            Pointer.ResetCurrent();
            Mouse.ResetCurrent();
            Gamepad.ResetCurrent();
            InputUser.ResetStandIn();
            PlayerInput.ResetStandIn();
            UI.InputSystemUIInputModule.ResetStandIn();
            s_Settings = null;
            s_InUpdate = false;
        }

        private static bool IsSupported(InputDevice device)
        {
            if (s_Settings == null)
            {
                return true;
            }
            var supported = s_Settings.supportedDevices;
            if (supported.Count == 0)
            {
                return true;
            }
            foreach (var entry in supported)
            {
                if (string.IsNullOrEmpty(entry))
                {
                    continue;
                }
                if (entry[0] == '<' || entry[0] == '/' || entry[0] == '*')
                {
                    if (InputControlPath.TryFindControl(device, entry) == device)
                    {
                        return true;
                    }
                }
                else if (IsLayoutBasedOn(device, entry))
                {
                    return true;
                }
            }
            return false;
        }

        private static void AddDeviceInternal(InputDevice device, InputDeviceChange change)
        {
            var baseName = device.m_Name;
            var name = baseName;
            for (var i = 1; s_Devices.Any(d => string.Equals(d.m_Name, name, StringComparison.OrdinalIgnoreCase)); i++)
            {
                name = baseName + i;
            }
            device.m_Name = name;
            device.m_DeviceId = s_NextDeviceId++;
            device.m_Enabled = true;
            device.ResetToDefault();
            foreach (var button in device.Buttons)
            {
                button.m_WasPressed = false;
            }
            device.m_LastUpdateTime = CurrentTime;
            s_Devices.Add(device);
            device.RaiseAdded();
            device.MakeCurrent();
            InputUser.OnDeviceAdded(device);
            ReresolveActions(s_ResolvedActions.ToList());
            RaiseDeviceChange(device, change);
        }

        private static void RemoveDeviceInternal(InputDevice device, InputDeviceChange change)
        {
            if (!s_Devices.Remove(device))
            {
                return;
            }
            if (s_EventQueue.Count > 0)
            {
                var kept = s_EventQueue.Where(e => e.control.device != device).ToList();
                s_EventQueue.Clear();
                foreach (var e in kept)
                {
                    s_EventQueue.Enqueue(e);
                }
            }
            device.RaiseRemoved();
            InputUser.OnDeviceRemoved(device);
            ReresolveActions(s_ResolvedActions.ToList());
            RaiseDeviceChange(device, change);
        }

        private static void ApplyEvent(InputControl control, object value)
        {
            var device = control.device;
            if (device == null || !device.added || !device.m_Enabled)
            {
                return;
            }
            control.WriteValueFromObject(value);
            device.m_LastUpdateTime = CurrentTime;
            device.m_LastUpdateCount = s_UpdateCount;
            OnDeviceStateChanged(device, true);
        }

        private static void OnDeviceStateChanged(InputDevice device, bool makeCurrent)
        {
            foreach (var button in device.Buttons)
            {
                button.UpdatePressState();
            }
            if (makeCurrent)
            {
                device.MakeCurrent();
            }
            PlayerInput.OnDeviceActivity(device);
            foreach (var action in s_EnabledActions.ToArray())
            {
                if (action.m_Enabled)
                {
                    action.ProcessDeviceChange(device);
                }
            }
        }

        private static void ProcessTimeouts()
        {
            var now = CurrentTime;
            foreach (var action in s_EnabledActions.ToArray())
            {
                action.ProcessTimeout(now);
            }
        }

        private static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            var handlers = onDeviceChange;
            if (handlers == null)
            {
                return;
            }
            foreach (Action<InputDevice, InputDeviceChange> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(device, change);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void RaiseSafely(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action handler in handlers.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    // Stand-in for UnityEngine.InputSystem.InputSettings: the supported device list and the press,
    // release, hold and tap thresholds the actions use.
    public class InputSettings : ScriptableObject
    {
        private string[] _supportedDevices = Array.Empty<string>();

        public ReadOnlyArray<string> supportedDevices
        {
            get => _supportedDevices;
            // Here only supportedDevices reacts to a change, and only on the active settings. It
            // rechecks which devices are supported without raising onSettingsChange. In the
            // package, setting any property of the active settings applies the settings and raises
            // onSettingsChange.
            set
            {
                _supportedDevices = value.ToArray();
                if (InputSystem.settings == this)
                {
                    InputSystem.OnSupportedDevicesChanged();
                }
            }
        }

        public float defaultButtonPressPoint { get; set; } = 0.5f;

        public float buttonReleaseThreshold { get; set; } = 0.75f;

        public float defaultHoldTime { get; set; } = 0.4f;

        public float defaultTapTime { get; set; } = 0.2f;

        public float defaultSlowTapTime { get; set; } = 0.5f;

        public float multiTapDelayTime { get; set; } = 0.75f;

        public float defaultDeadzoneMin { get; set; } = 0.125f;

        public float defaultDeadzoneMax { get; set; } = 0.925f;
    }
}
