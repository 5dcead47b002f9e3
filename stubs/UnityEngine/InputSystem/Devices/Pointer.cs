// Stand-in for UnityEngine.InputSystem.Pointer and Mouse (Unity's Input System package): position, delta
// and press for any pointer; left/right/middle/forward/back buttons and scroll for a mouse, whose `press`
// mirrors its left button; each with `current`.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Pointer : InputDevice
    {
        public static Pointer current { get; internal set; }

        /// <summary>
        /// Only position, delta, press and pressure are built here. The package's Pointer also has
        /// a radius control and its Mouse has clickCount, so paths naming those find nothing on
        /// these devices.
        /// </summary>
        public Pointer()
        {
            position = AddChild<Vector2Control>("position", "Position", null, new[] { "Point" });
            position.m_Noisy = true;
            delta = AddChild<Vector2Control>("delta", "Delta", null, new[] { "Secondary2DMotion" });
            delta.m_Noisy = true;
            press = AddChild<ButtonControl>("press", "Press");
            pressure = AddChild<AxisControl>("pressure", "Pressure", null, new[] { "Pressure" });
            pressure.m_Noisy = true;
        }

        public Vector2Control position { get; private set; }

        public Vector2Control delta { get; private set; }

        public ButtonControl press { get; private set; }

        public AxisControl pressure { get; private set; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            if (current == this)
            {
                // When the current device is removed, this falls back to the most recent remaining
                // one. The package sets current to null instead. Mouse below does the same.
                current = InputDevice.MostRecent<Pointer>(InputSystem.s_Devices);
            }
        }

        internal static void ResetCurrent() => current = null;
    }

    public class Mouse : Pointer
    {
        public static new Mouse current { get; private set; }

        public Mouse()
        {
            leftButton = AddChild<ButtonControl>("leftButton", "Left Button", "LMB", new[] { "PrimaryAction" });
            rightButton = AddChild<ButtonControl>("rightButton", "Right Button", "RMB", new[] { "SecondaryAction" });
            middleButton = AddChild<ButtonControl>("middleButton", "Middle Button", "MMB");
            forwardButton = AddChild<ButtonControl>("forwardButton", "Forward");
            backButton = AddChild<ButtonControl>("backButton", "Back");
            scroll = AddChild<Vector2Control>("scroll", "Scroll", null, new[] { "ScrollHorizontal" });
            var left = leftButton;
            press.m_Read = () => left.ReadValue();
            press.m_Write = v => left.WriteStandInValue(v);
        }

        public ButtonControl leftButton { get; private set; }

        public ButtonControl rightButton { get; private set; }

        public ButtonControl middleButton { get; private set; }

        public ButtonControl forwardButton { get; private set; }

        public ButtonControl backButton { get; private set; }

        public Vector2Control scroll { get; private set; }

        // Moves the pointer as if the mouse had been moved there (applied at once, like InputState.Change).
        public void WarpCursorPosition(Vector2 position) => LowLevel.InputState.Change(this.position, position);

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            if (current == this)
            {
                current = InputDevice.MostRecent<Mouse>(InputSystem.s_Devices);
            }
        }

        internal static new void ResetCurrent() => current = null;
    }
}
