// Stand-in for UnityEngine.InputSystem.Controls (Unity's Input System package): AxisControl, ButtonControl,
// KeyControl, AnyKeyControl, Vector2Control, StickControl and DpadControl. Leaf axes hold their value;
// derived controls (stick directions, dpad axes, mirrored buttons) read and write through their sources.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_Value;
        internal Func<float> m_Read;
        internal Action<float> m_Write;

        public AxisControl()
        {
            m_Layout = "Axis";
        }

        internal override float ReadStandInValue() => m_Read != null ? m_Read() : m_Value;

        internal override void WriteStandInValue(float value)
        {
            if (m_Write != null)
            {
                m_Write(value);
                return;
            }
            if (m_Read == null)
            {
                m_Value = value;
            }
        }

        internal override void ResetToDefault()
        {
            if (m_Read == null && m_Write == null)
            {
                m_Value = 0;
            }
            base.ResetToDefault();
        }

        public override float EvaluateMagnitude() => Mathf.Abs(ReadValue());
    }

    public class ButtonControl : AxisControl
    {
        // Below or at 0, InputSettings.defaultButtonPressPoint is used.
        public float pressPoint = -1;

        internal bool m_WasPressed;
        internal uint m_PressedUpdate;
        internal uint m_ReleasedUpdate;

        public ButtonControl()
        {
            m_Layout = "Button";
        }

        public float pressPointOrDefault => pressPoint > 0 ? pressPoint : InputSystem.settings.defaultButtonPressPoint;

        public bool isPressed => IsValueConsideredPressed(ReadValue());

        public bool wasPressedThisFrame => m_PressedUpdate != 0 && m_PressedUpdate == InputSystem.s_UpdateCount;

        public bool wasReleasedThisFrame => m_ReleasedUpdate != 0 && m_ReleasedUpdate == InputSystem.s_UpdateCount;

        public bool IsValueConsideredPressed(float value) => value >= pressPointOrDefault;

        // Records press and release transitions for wasPressedThisFrame / wasReleasedThisFrame.
        internal void UpdatePressState()
        {
            var pressed = m_WasPressed
                ? ReadValue() > pressPointOrDefault * InputSystem.settings.buttonReleaseThreshold
                : isPressed;
            if (pressed == m_WasPressed)
            {
                return;
            }
            m_WasPressed = pressed;
            if (pressed)
            {
                m_PressedUpdate = InputSystem.s_UpdateCount;
            }
            else
            {
                m_ReleasedUpdate = InputSystem.s_UpdateCount;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
        internal Key m_KeyCode;

        public KeyControl()
        {
            m_Layout = "Key";
        }

        public Key keyCode => m_KeyCode;

        /// <summary>
        /// This stub gives the Key enum value cast to int. In Unity, scanCode is the platform's own
        /// code for the key, which it queries from the keyboard device.
        /// </summary>
        public int scanCode => (int)m_KeyCode;
    }

    // Pressed while any key of its keyboard is pressed; read only.
    public class AnyKeyControl : ButtonControl
    {
        public AnyKeyControl()
        {
            m_Layout = "AnyKey";
            m_Synthetic = true;
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; internal set; }

        public AxisControl y { get; internal set; }

        public Vector2Control()
        {
            m_Layout = "Vector2";
        }

        internal override void FinishSetup()
        {
            x = AddChild<AxisControl>("x", "X");
            y = AddChild<AxisControl>("y", "Y");
        }

        internal override Vector2 ReadStandInValue() => new Vector2(x.ReadValue(), y.ReadValue());

        internal override void WriteStandInValue(Vector2 value)
        {
            x.WriteStandInValue(value.x);
            y.WriteStandInValue(value.y);
        }

        public override float EvaluateMagnitude() => ReadValue().magnitude;
    }

    // A 2D stick: x and y hold the value, up/down/left/right are buttons read from them.
    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; private set; }

        public ButtonControl down { get; private set; }

        public ButtonControl left { get; private set; }

        public ButtonControl right { get; private set; }

        public StickControl()
        {
            m_Layout = "Stick";
        }

        internal override void FinishSetup()
        {
            base.FinishSetup();
            up = AddChild<ButtonControl>("up", "Up");
            down = AddChild<ButtonControl>("down", "Down");
            left = AddChild<ButtonControl>("left", "Left");
            right = AddChild<ButtonControl>("right", "Right");
            up.m_Read = () => Mathf.Clamp01(y.ReadValue());
            down.m_Read = () => Mathf.Clamp01(-y.ReadValue());
            left.m_Read = () => Mathf.Clamp01(-x.ReadValue());
            right.m_Read = () => Mathf.Clamp01(x.ReadValue());
            up.m_Write = v => y.WriteStandInValue(Mathf.Clamp01(v));
            down.m_Write = v => y.WriteStandInValue(-Mathf.Clamp01(v));
            left.m_Write = v => x.WriteStandInValue(-Mathf.Clamp01(v));
            right.m_Write = v => x.WriteStandInValue(Mathf.Clamp01(v));
        }
    }

    // A D-pad: the four buttons hold the state, x and y are read from them.
    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; private set; }

        public ButtonControl down { get; private set; }

        public ButtonControl left { get; private set; }

        public ButtonControl right { get; private set; }

        public DpadControl()
        {
            m_Layout = "Dpad";
        }

        internal override void FinishSetup()
        {
            up = AddChild<ButtonControl>("up", "Up");
            down = AddChild<ButtonControl>("down", "Down");
            left = AddChild<ButtonControl>("left", "Left");
            right = AddChild<ButtonControl>("right", "Right");
            x = AddChild<AxisControl>("x", "X");
            y = AddChild<AxisControl>("y", "Y");
            x.m_Read = () => right.ReadValue() - left.ReadValue();
            y.m_Read = () => up.ReadValue() - down.ReadValue();
            x.m_Write = v =>
            {
                right.WriteStandInValue(v > 0 ? 1 : 0);
                left.WriteStandInValue(v < 0 ? 1 : 0);
            };
            y.m_Write = v =>
            {
                up.WriteStandInValue(v > 0 ? 1 : 0);
                down.WriteStandInValue(v < 0 ? 1 : 0);
            };
        }
    }
}
