// Stand-in for UnityEngine.EventSystems.BaseInput and UnityEngine.IMECompositionMode (Unity's uGUI
// package / input module). Unity's BaseInput reads the legacy Input class; the stand-in keeps that input
// state itself, shared by every BaseInput, and adds stand-in-only static setters so input can be given.
// A press or release counts as "down"/"up" until the end of the frame it is seen in.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum IMECompositionMode
    {
        Auto = 0,
        On = 1,
        Off = 2
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseInput : UIBehaviour
    {
        private static readonly bool[] s_buttons = new bool[3];
        private static readonly bool[] s_buttonsDown = new bool[3];
        private static readonly bool[] s_buttonsUp = new bool[3];
        private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static readonly HashSet<string> s_namedButtonsDown = new HashSet<string>();
        private static Vector2 s_mousePosition;
        private static Vector2 s_mouseScrollDelta;
        private static IMECompositionMode s_imeCompositionMode = IMECompositionMode.Auto;
        private static Vector2 s_compositionCursorPos;
        private static string s_compositionString = string.Empty;

        public virtual string compositionString => s_compositionString;

        public virtual IMECompositionMode imeCompositionMode
        {
            get => s_imeCompositionMode;
            set => s_imeCompositionMode = value;
        }

        public virtual Vector2 compositionCursorPos
        {
            get => s_compositionCursorPos;
            set => s_compositionCursorPos = value;
        }

        /// <summary>
        /// Fixed true here; Unity's BaseInput returns Input.mousePresent.
        /// </summary>
        public virtual bool mousePresent => true;

        public virtual Vector2 mousePosition => s_mousePosition;

        public virtual Vector2 mouseScrollDelta => s_mouseScrollDelta;

        /// <summary>
        /// No touches exist here: touchSupported is false and touchCount 0, where Unity reads
        /// Input.touchSupported and Input.touchCount.
        /// </summary>
        public virtual bool touchSupported => false;

        public virtual int touchCount => 0;

        public virtual bool GetMouseButtonDown(int button) => IsButton(button) && s_buttonsDown[button];

        public virtual bool GetMouseButtonUp(int button) => IsButton(button) && s_buttonsUp[button];

        public virtual bool GetMouseButton(int button) => IsButton(button) && s_buttons[button];

        /// <summary>
        /// An unset or null axis name gives 0 here; Unity's Input.GetAxisRaw throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public virtual float GetAxisRaw(string axisName)
        {
            return axisName != null && s_axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        /// <summary>
        /// An unknown or null name gives false here; Unity's Input.GetButtonDown throws an
        /// ArgumentException for a button that is not set up.
        /// </summary>
        public virtual bool GetButtonDown(string buttonName)
        {
            return buttonName != null && s_namedButtonsDown.Contains(buttonName);
        }

        // ---- stand-in only: giving input ----

        public static void SetMousePosition(Vector2 position)
        {
            s_mousePosition = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (!IsButton(button) || s_buttons[button] == pressed)
            {
                return;
            }

            s_buttons[button] = pressed;
            if (pressed)
            {
                s_buttonsDown[button] = true;
            }
            else
            {
                s_buttonsUp[button] = true;
            }
        }

        public static void SetMouseScrollDelta(Vector2 delta)
        {
            s_mouseScrollDelta = delta;
        }

        public static void SetAxisRaw(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        // A named button (e.g. "Submit") pressed this frame.
        public static void PressButton(string buttonName)
        {
            s_namedButtonsDown.Add(buttonName);
        }

        public static void SetCompositionString(string composition)
        {
            s_compositionString = composition ?? string.Empty;
        }

        private static bool IsButton(int button) => button >= 0 && button < s_buttons.Length;

        // End of frame: presses and releases stop counting as new, the scroll stops.
        internal static void EndFrame()
        {
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttonsDown[i] = false;
                s_buttonsUp[i] = false;
            }

            s_namedButtonsDown.Clear();
            s_mouseScrollDelta = Vector2.zero;
        }

        internal static void ResetAll()
        {
            EndFrame();
            for (int i = 0; i < s_buttons.Length; i++)
            {
                s_buttons[i] = false;
            }

            s_axes.Clear();
            s_mousePosition = Vector2.zero;
            s_imeCompositionMode = IMECompositionMode.Auto;
            s_compositionCursorPos = Vector2.zero;
            s_compositionString = string.Empty;
        }
    }
}
