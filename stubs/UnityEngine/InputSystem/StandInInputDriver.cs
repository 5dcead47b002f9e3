// Stand-in-only (not a Unity API): the way to give input to the Input System stand-in, plus its hook into
// the host loop. Press/Release/Set/Move queue a value for a control; the next input update (run by the
// host each frame before Update, or by InputSystem.Update()) writes the queued values in order, then
// enabled actions bound to the changed controls fire started/performed/canceled, timed by the host clock.
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace StandIn
{
    public static class InputDriver
    {
        // Number of queued values the next input update will apply.
        public static int queuedCount => InputSystem.s_EventQueue.Count;

        // Presses a button, key or axis fully (value 1).
        public static void Press(InputControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            if (control.valueType != typeof(float))
            {
                throw new ArgumentException($"Press needs a button or axis, not '{control}'; use Set or Move", nameof(control));
            }
            InputSystem.QueueValue(control, 1f);
        }

        // Puts a control back to its default value (0 or Vector2.zero).
        public static void Release(InputControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            InputSystem.QueueValue(control, control.ReadDefaultValueAsObject());
        }

        // Presses then releases within the same input update.
        public static void Tap(InputControl control)
        {
            Press(control);
            Release(control);
        }

        public static void Press(Key key) => Press(CurrentKeyboard()[key]);

        public static void Release(Key key) => Release(CurrentKeyboard()[key]);

        // The control found by path among the added devices, e.g. "<Gamepad>/buttonSouth".
        public static void Press(string controlPath) => Press(Find(controlPath));

        public static void Release(string controlPath) => Release(Find(controlPath));

        public static void Set<TValue>(InputControl<TValue> control, TValue value) where TValue : struct
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            InputSystem.QueueValue(control, value);
        }

        // Moves a stick, pointer position, delta or scroll.
        public static void Move(InputControl<Vector2> control, Vector2 value) => Set(control, value);

        // Runs an input update now (same as InputSystem.Update()).
        public static void Update() => InputSystem.Update();

        // Unplugs a device: it is removed and listed in InputSystem.disconnectedDevices.
        public static void Disconnect(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            InputSystem.Disconnect(device);
        }

        // Plugs a disconnected device back in.
        public static void Reconnect(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            InputSystem.Reconnect(device);
        }

        // Drops devices, users, players, queued input and action state (also done by Host.Reset).
        public static void Reset() => InputSystem.ResetStandIn();

        private static Keyboard CurrentKeyboard()
        {
            var keyboard = Keyboard.current;
            if (keyboard == null || !keyboard.added)
            {
                throw new InvalidOperationException("No keyboard added: call InputSystem.AddDevice<Keyboard>() first");
            }
            return keyboard;
        }

        private static InputControl Find(string controlPath)
        {
            var control = InputSystem.FindControl(controlPath);
            if (control == null)
            {
                throw new ArgumentException($"No added device has a control at '{controlPath}'", nameof(controlPath));
            }
            return control;
        }
    }

    // Runs the input update once a frame before Update and clears the input state on Host.Reset.
    internal static class InputSystemHostHook
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.BeforeUpdate += InputSystem.RunUpdate;
            Host.Resetting += InputSystem.ResetStandIn;
        }
    }
}
