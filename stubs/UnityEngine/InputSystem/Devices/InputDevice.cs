// Stand-in for UnityEngine.InputSystem.InputDevice (Unity's Input System package): the root control of a
// device, added to and removed from the system through InputSystem.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputDevice : InputControl
    {
        public const int InvalidDeviceId = 0;

        internal int m_DeviceId;
        internal bool m_Enabled = true;
        internal double m_LastUpdateTime;
        internal uint m_LastUpdateCount;
        internal List<InputControl> m_AllControls;
        internal List<ButtonControl> m_Buttons;

        public InputDevice()
        {
            m_Device = this;
            m_Layout = GetType().Name;
            m_Name = m_Layout;
            m_DisplayName = m_Layout;
        }

        public int deviceId => m_DeviceId;

        public bool added => InputSystem.s_Devices.Contains(this);

        public bool enabled => m_Enabled;

        /// <summary>
        /// This stub fixes native at false, and remote and canRunInBackground too. In Unity these
        /// depend on where the device comes from and whether it may run in the background.
        /// </summary>
        public bool native => false;

        public bool remote => false;

        public bool canRunInBackground => false;

        public double lastUpdateTime => m_LastUpdateTime;

        public bool wasUpdatedThisFrame => m_LastUpdateCount != 0 && m_LastUpdateCount == InputSystem.s_UpdateCount;

        public ReadOnlyArray<InputControl> allControls => AllControls.ToArray();

        public override Type valueType => typeof(byte[]);

        /// <summary>
        /// This stub always gives null. Unity returns the device's state as a byte array.
        /// </summary>
        public override object ReadValueAsObject() => null;

        // Makes this the device returned by the type's `current` property.
        public virtual void MakeCurrent()
        {
        }

        protected virtual void OnAdded()
        {
        }

        protected virtual void OnRemoved()
        {
        }

        internal void RaiseAdded() => OnAdded();

        internal void RaiseRemoved() => OnRemoved();

        internal List<InputControl> AllControls
        {
            get
            {
                if (m_AllControls == null)
                {
                    m_AllControls = new List<InputControl>();
                    CollectDescendants(m_AllControls);
                    m_Buttons = new List<ButtonControl>();
                    foreach (var control in m_AllControls)
                    {
                        if (control is ButtonControl button)
                        {
                            m_Buttons.Add(button);
                        }
                    }
                }
                return m_AllControls;
            }
        }

        internal List<ButtonControl> Buttons
        {
            get
            {
                if (m_AllControls == null)
                {
                    _ = AllControls;
                }
                return m_Buttons;
            }
        }

        internal void InvalidateControlCache()
        {
            m_AllControls = null;
            m_Buttons = null;
        }

        internal override void WriteValueFromObject(object value)
        {
            throw new NotSupportedException($"Cannot write a value into device '{this}'");
        }

        // The device whose lastUpdateTime is highest among those of type T, the last added on a tie.
        internal static T MostRecent<T>(IEnumerable<InputDevice> devices) where T : InputDevice
        {
            T best = null;
            foreach (var device in devices)
            {
                if (device is T typed && (best == null || typed.m_LastUpdateTime >= best.m_LastUpdateTime))
                {
                    best = typed;
                }
            }
            return best;
        }
    }
}
