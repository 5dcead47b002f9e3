// Stand-in for UnityEngine.InputSystem.Gamepad (Unity's Input System package): face buttons (with their
// a/b/x/y and cross/circle/square/triangle aliases), shoulders, triggers, sticks, d-pad, start/select,
// `current` and `all`.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// There is no rumble in this stub. Unity's Gamepad also offers SetMotorSpeeds, PauseHaptics,
    /// ResumeHaptics and ResetHaptics.
    /// </summary>
    public class Gamepad : InputDevice
    {
        private static readonly List<Gamepad> s_All = new List<Gamepad>();

        public static Gamepad current { get; private set; }

        public static ReadOnlyArray<Gamepad> all => s_All.ToArray();

        public Gamepad()
        {
            dpad = AddChild<DpadControl>("dpad", "D-Pad", null, new[] { "Hatswitch" });
            buttonSouth = AddChild<ButtonControl>("buttonSouth", "Button South", "A", new[] { "PrimaryAction", "Submit" }, new[] { "a", "cross" });
            buttonNorth = AddChild<ButtonControl>("buttonNorth", "Button North", "Y", null, new[] { "y", "triangle" });
            buttonWest = AddChild<ButtonControl>("buttonWest", "Button West", "X", new[] { "SecondaryAction" }, new[] { "x", "square" });
            buttonEast = AddChild<ButtonControl>("buttonEast", "Button East", "B", new[] { "Back", "Cancel" }, new[] { "b", "circle" });
            // This stub names these controls leftStickButton and rightStickButton. Unity names
            // them leftStickPress and rightStickPress, so paths that use Unity's names find
            // nothing here.
            leftStickButton = AddChild<ButtonControl>("leftStickButton", "Left Stick Press", "LS");
            rightStickButton = AddChild<ButtonControl>("rightStickButton", "Right Stick Press", "RS");
            startButton = AddChild<ButtonControl>("start", "Start", null, new[] { "Menu" });
            selectButton = AddChild<ButtonControl>("select", "Select");
            leftShoulder = AddChild<ButtonControl>("leftShoulder", "Left Shoulder", "LB");
            rightShoulder = AddChild<ButtonControl>("rightShoulder", "Right Shoulder", "RB");
            leftTrigger = AddChild<ButtonControl>("leftTrigger", "Left Trigger", "LT");
            rightTrigger = AddChild<ButtonControl>("rightTrigger", "Right Trigger", "RT");
            leftStick = AddChild<StickControl>("leftStick", "Left Stick", "LS", new[] { "Primary2DMotion" });
            rightStick = AddChild<StickControl>("rightStick", "Right Stick", "RS", new[] { "Secondary2DMotion" });
        }

        public ButtonControl buttonSouth { get; private set; }

        public ButtonControl buttonNorth { get; private set; }

        public ButtonControl buttonWest { get; private set; }

        public ButtonControl buttonEast { get; private set; }

        public ButtonControl aButton => buttonSouth;

        public ButtonControl bButton => buttonEast;

        public ButtonControl xButton => buttonWest;

        public ButtonControl yButton => buttonNorth;

        public ButtonControl crossButton => buttonSouth;

        public ButtonControl circleButton => buttonEast;

        public ButtonControl squareButton => buttonWest;

        public ButtonControl triangleButton => buttonNorth;

        public ButtonControl leftStickButton { get; private set; }

        public ButtonControl rightStickButton { get; private set; }

        public ButtonControl startButton { get; private set; }

        public ButtonControl selectButton { get; private set; }

        public ButtonControl leftShoulder { get; private set; }

        public ButtonControl rightShoulder { get; private set; }

        public ButtonControl leftTrigger { get; private set; }

        public ButtonControl rightTrigger { get; private set; }

        public StickControl leftStick { get; private set; }

        public StickControl rightStick { get; private set; }

        public DpadControl dpad { get; private set; }

        public override void MakeCurrent()
        {
            base.MakeCurrent();
            current = this;
        }

        protected override void OnAdded()
        {
            base.OnAdded();
            if (!s_All.Contains(this))
            {
                s_All.Add(this);
            }
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            s_All.Remove(this);
            if (current == this)
            {
                // This stub falls back to the last gamepad in all, or to null. Unity sets current
                // to null when the current gamepad is removed.
                current = s_All.Count > 0 ? s_All[s_All.Count - 1] : null;
            }
        }

        internal static void ResetCurrent()
        {
            current = null;
            s_All.Clear();
        }
    }
}
