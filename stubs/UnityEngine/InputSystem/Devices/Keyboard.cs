// Stand-in for UnityEngine.InputSystem.Keyboard and the Key enum (Unity's Input System package): a
// keyboard device with one KeyControl per Key (control names as in "<Keyboard>/space", "<Keyboard>/a",
// "<Keyboard>/1"), the synthetic anyKey, shiftKey, ctrlKey and altKey, and `current`.
using System;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None = 0,
        Space = 1,
        Enter = 2,
        Tab = 3,
        Backquote = 4,
        Quote = 5,
        Semicolon = 6,
        Comma = 7,
        Period = 8,
        Slash = 9,
        Backslash = 10,
        LeftBracket = 11,
        RightBracket = 12,
        Minus = 13,
        Equals = 14,
        A = 15,
        B = 16,
        C = 17,
        D = 18,
        E = 19,
        F = 20,
        G = 21,
        H = 22,
        I = 23,
        J = 24,
        K = 25,
        L = 26,
        M = 27,
        N = 28,
        O = 29,
        P = 30,
        Q = 31,
        R = 32,
        S = 33,
        T = 34,
        U = 35,
        V = 36,
        W = 37,
        X = 38,
        Y = 39,
        Z = 40,
        Digit1 = 41,
        Digit2 = 42,
        Digit3 = 43,
        Digit4 = 44,
        Digit5 = 45,
        Digit6 = 46,
        Digit7 = 47,
        Digit8 = 48,
        Digit9 = 49,
        Digit0 = 50,
        LeftShift = 51,
        RightShift = 52,
        LeftAlt = 53,
        RightAlt = 54,
        AltGr = RightAlt,
        LeftCtrl = 55,
        RightCtrl = 56,
        LeftMeta = 57,
        LeftWindows = LeftMeta,
        LeftApple = LeftMeta,
        LeftCommand = LeftMeta,
        RightMeta = 58,
        RightWindows = RightMeta,
        RightApple = RightMeta,
        RightCommand = RightMeta,
        ContextMenu = 59,
        Escape = 60,
        LeftArrow = 61,
        RightArrow = 62,
        UpArrow = 63,
        DownArrow = 64,
        Backspace = 65,
        PageDown = 66,
        PageUp = 67,
        Home = 68,
        End = 69,
        Insert = 70,
        Delete = 71,
        CapsLock = 72,
        NumLock = 73,
        PrintScreen = 74,
        ScrollLock = 75,
        Pause = 76,
        NumpadEnter = 77,
        NumpadDivide = 78,
        NumpadMultiply = 79,
        NumpadPlus = 80,
        NumpadMinus = 81,
        NumpadPeriod = 82,
        NumpadEquals = 83,
        Numpad0 = 84,
        Numpad1 = 85,
        Numpad2 = 86,
        Numpad3 = 87,
        Numpad4 = 88,
        Numpad5 = 89,
        Numpad6 = 90,
        Numpad7 = 91,
        Numpad8 = 92,
        Numpad9 = 93,
        F1 = 94,
        F2 = 95,
        F3 = 96,
        F4 = 97,
        F5 = 98,
        F6 = 99,
        F7 = 100,
        F8 = 101,
        F9 = 102,
        F10 = 103,
        F11 = 104,
        F12 = 105,
        OEM1 = 106,
        OEM2 = 107,
        OEM3 = 108,
        OEM4 = 109,
        OEM5 = 110,
        IMESelected = OEM5 + 1,
    }

    /// <summary>
    /// There is no text input in this stub. Unity's Keyboard also offers onTextInput, IME
    /// composition support and keyboardLayout.
    /// </summary>
    public class Keyboard : InputDevice
    {
        public const int KeyCount = (int)Key.OEM5;

        /// <summary>
        /// These display names are fixed strings in this stub. In Unity, the display names of key
        /// controls follow the system's current keyboard layout.
        /// </summary>
        private static readonly (Key key, string name, string displayName)[] s_Keys =
        {
            (Key.Space, "space", "Space"),
            (Key.Enter, "enter", "Enter"),
            (Key.Tab, "tab", "Tab"),
            (Key.Backquote, "backquote", "`"),
            (Key.Quote, "quote", "'"),
            (Key.Semicolon, "semicolon", ";"),
            (Key.Comma, "comma", ","),
            (Key.Period, "period", "."),
            (Key.Slash, "slash", "/"),
            (Key.Backslash, "backslash", "\\"),
            (Key.LeftBracket, "leftBracket", "["),
            (Key.RightBracket, "rightBracket", "]"),
            (Key.Minus, "minus", "-"),
            (Key.Equals, "equals", "="),
            (Key.A, "a", "A"),
            (Key.B, "b", "B"),
            (Key.C, "c", "C"),
            (Key.D, "d", "D"),
            (Key.E, "e", "E"),
            (Key.F, "f", "F"),
            (Key.G, "g", "G"),
            (Key.H, "h", "H"),
            (Key.I, "i", "I"),
            (Key.J, "j", "J"),
            (Key.K, "k", "K"),
            (Key.L, "l", "L"),
            (Key.M, "m", "M"),
            (Key.N, "n", "N"),
            (Key.O, "o", "O"),
            (Key.P, "p", "P"),
            (Key.Q, "q", "Q"),
            (Key.R, "r", "R"),
            (Key.S, "s", "S"),
            (Key.T, "t", "T"),
            (Key.U, "u", "U"),
            (Key.V, "v", "V"),
            (Key.W, "w", "W"),
            (Key.X, "x", "X"),
            (Key.Y, "y", "Y"),
            (Key.Z, "z", "Z"),
            (Key.Digit1, "1", "1"),
            (Key.Digit2, "2", "2"),
            (Key.Digit3, "3", "3"),
            (Key.Digit4, "4", "4"),
            (Key.Digit5, "5", "5"),
            (Key.Digit6, "6", "6"),
            (Key.Digit7, "7", "7"),
            (Key.Digit8, "8", "8"),
            (Key.Digit9, "9", "9"),
            (Key.Digit0, "0", "0"),
            (Key.LeftShift, "leftShift", "Left Shift"),
            (Key.RightShift, "rightShift", "Right Shift"),
            (Key.LeftAlt, "leftAlt", "Left Alt"),
            (Key.RightAlt, "rightAlt", "Right Alt"),
            (Key.LeftCtrl, "leftCtrl", "Left Ctrl"),
            (Key.RightCtrl, "rightCtrl", "Right Ctrl"),
            (Key.LeftMeta, "leftMeta", "Left Meta"),
            (Key.RightMeta, "rightMeta", "Right Meta"),
            (Key.ContextMenu, "contextMenu", "Context Menu"),
            (Key.Escape, "escape", "Escape"),
            (Key.LeftArrow, "leftArrow", "Left Arrow"),
            (Key.RightArrow, "rightArrow", "Right Arrow"),
            (Key.UpArrow, "upArrow", "Up Arrow"),
            (Key.DownArrow, "downArrow", "Down Arrow"),
            (Key.Backspace, "backspace", "Backspace"),
            (Key.PageDown, "pageDown", "Page Down"),
            (Key.PageUp, "pageUp", "Page Up"),
            (Key.Home, "home", "Home"),
            (Key.End, "end", "End"),
            (Key.Insert, "insert", "Insert"),
            (Key.Delete, "delete", "Delete"),
            (Key.CapsLock, "capsLock", "Caps Lock"),
            (Key.NumLock, "numLock", "Num Lock"),
            (Key.PrintScreen, "printScreen", "Print Screen"),
            (Key.ScrollLock, "scrollLock", "Scroll Lock"),
            (Key.Pause, "pause", "Pause"),
            (Key.NumpadEnter, "numpadEnter", "Numpad Enter"),
            (Key.NumpadDivide, "numpadDivide", "Numpad /"),
            (Key.NumpadMultiply, "numpadMultiply", "Numpad *"),
            (Key.NumpadPlus, "numpadPlus", "Numpad +"),
            (Key.NumpadMinus, "numpadMinus", "Numpad -"),
            (Key.NumpadPeriod, "numpadPeriod", "Numpad ."),
            (Key.NumpadEquals, "numpadEquals", "Numpad ="),
            (Key.Numpad0, "numpad0", "Numpad 0"),
            (Key.Numpad1, "numpad1", "Numpad 1"),
            (Key.Numpad2, "numpad2", "Numpad 2"),
            (Key.Numpad3, "numpad3", "Numpad 3"),
            (Key.Numpad4, "numpad4", "Numpad 4"),
            (Key.Numpad5, "numpad5", "Numpad 5"),
            (Key.Numpad6, "numpad6", "Numpad 6"),
            (Key.Numpad7, "numpad7", "Numpad 7"),
            (Key.Numpad8, "numpad8", "Numpad 8"),
            (Key.Numpad9, "numpad9", "Numpad 9"),
            (Key.F1, "f1", "F1"),
            (Key.F2, "f2", "F2"),
            (Key.F3, "f3", "F3"),
            (Key.F4, "f4", "F4"),
            (Key.F5, "f5", "F5"),
            (Key.F6, "f6", "F6"),
            (Key.F7, "f7", "F7"),
            (Key.F8, "f8", "F8"),
            (Key.F9, "f9", "F9"),
            (Key.F10, "f10", "F10"),
            (Key.F11, "f11", "F11"),
            (Key.F12, "f12", "F12"),
            (Key.OEM1, "OEM1", "OEM1"),
            (Key.OEM2, "OEM2", "OEM2"),
            (Key.OEM3, "OEM3", "OEM3"),
            (Key.OEM4, "OEM4", "OEM4"),
            (Key.OEM5, "OEM5", "OEM5"),
        };

        private readonly KeyControl[] _keys = new KeyControl[KeyCount + 1];
        private KeyControl[] _allKeys;

        public static Keyboard current { get; private set; }

        public Keyboard()
        {
            _allKeys = new KeyControl[s_Keys.Length];
            for (var i = 0; i < s_Keys.Length; i++)
            {
                var entry = s_Keys[i];
                var key = AddChild<KeyControl>(entry.name, entry.displayName, null, KeyUsages(entry.key), KeyAliases(entry.key));
                key.m_KeyCode = entry.key;
                _keys[(int)entry.key] = key;
                _allKeys[i] = key;
            }
            // This stub does not mark anyKey as synthetic, unlike Unity, where anyKey is a
            // synthetic control. The shift, ctrl and alt controls below are marked synthetic here.
            anyKey = AddChild<AnyKeyControl>("anyKey", "Any Key");
            anyKey.m_Read = () =>
            {
                foreach (var key in _allKeys)
                {
                    if (key.isPressed)
                    {
                        return 1;
                    }
                }
                return 0;
            };
            shiftKey = AddCombinedKey("shift", "Shift", Key.LeftShift, Key.RightShift);
            ctrlKey = AddCombinedKey("ctrl", "Control", Key.LeftCtrl, Key.RightCtrl);
            altKey = AddCombinedKey("alt", "Alt", Key.LeftAlt, Key.RightAlt);
        }

        public AnyKeyControl anyKey { get; private set; }

        public ButtonControl shiftKey { get; private set; }

        public ButtonControl ctrlKey { get; private set; }

        public ButtonControl altKey { get; private set; }

        public ReadOnlyArray<KeyControl> allKeys => _allKeys;

        public KeyControl this[Key key]
        {
            get
            {
                var index = (int)key;
                if (index <= 0 || index > KeyCount || _keys[index] == null)
                {
                    throw new ArgumentOutOfRangeException(nameof(key));
                }
                return _keys[index];
            }
        }

        public KeyControl spaceKey => this[Key.Space];
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl tabKey => this[Key.Tab];
        public KeyControl backquoteKey => this[Key.Backquote];
        public KeyControl quoteKey => this[Key.Quote];
        public KeyControl semicolonKey => this[Key.Semicolon];
        public KeyControl commaKey => this[Key.Comma];
        public KeyControl periodKey => this[Key.Period];
        public KeyControl slashKey => this[Key.Slash];
        public KeyControl backslashKey => this[Key.Backslash];
        public KeyControl leftBracketKey => this[Key.LeftBracket];
        public KeyControl rightBracketKey => this[Key.RightBracket];
        public KeyControl minusKey => this[Key.Minus];
        public KeyControl equalsKey => this[Key.Equals];
        public KeyControl aKey => this[Key.A];
        public KeyControl bKey => this[Key.B];
        public KeyControl cKey => this[Key.C];
        public KeyControl dKey => this[Key.D];
        public KeyControl eKey => this[Key.E];
        public KeyControl fKey => this[Key.F];
        public KeyControl gKey => this[Key.G];
        public KeyControl hKey => this[Key.H];
        public KeyControl iKey => this[Key.I];
        public KeyControl jKey => this[Key.J];
        public KeyControl kKey => this[Key.K];
        public KeyControl lKey => this[Key.L];
        public KeyControl mKey => this[Key.M];
        public KeyControl nKey => this[Key.N];
        public KeyControl oKey => this[Key.O];
        public KeyControl pKey => this[Key.P];
        public KeyControl qKey => this[Key.Q];
        public KeyControl rKey => this[Key.R];
        public KeyControl sKey => this[Key.S];
        public KeyControl tKey => this[Key.T];
        public KeyControl uKey => this[Key.U];
        public KeyControl vKey => this[Key.V];
        public KeyControl wKey => this[Key.W];
        public KeyControl xKey => this[Key.X];
        public KeyControl yKey => this[Key.Y];
        public KeyControl zKey => this[Key.Z];
        public KeyControl digit1Key => this[Key.Digit1];
        public KeyControl digit2Key => this[Key.Digit2];
        public KeyControl digit3Key => this[Key.Digit3];
        public KeyControl digit4Key => this[Key.Digit4];
        public KeyControl digit5Key => this[Key.Digit5];
        public KeyControl digit6Key => this[Key.Digit6];
        public KeyControl digit7Key => this[Key.Digit7];
        public KeyControl digit8Key => this[Key.Digit8];
        public KeyControl digit9Key => this[Key.Digit9];
        public KeyControl digit0Key => this[Key.Digit0];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl rightShiftKey => this[Key.RightShift];
        public KeyControl leftAltKey => this[Key.LeftAlt];
        public KeyControl rightAltKey => this[Key.RightAlt];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl rightCtrlKey => this[Key.RightCtrl];
        public KeyControl leftMetaKey => this[Key.LeftMeta];
        public KeyControl rightMetaKey => this[Key.RightMeta];
        public KeyControl contextMenuKey => this[Key.ContextMenu];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl backspaceKey => this[Key.Backspace];
        public KeyControl pageDownKey => this[Key.PageDown];
        public KeyControl pageUpKey => this[Key.PageUp];
        public KeyControl homeKey => this[Key.Home];
        public KeyControl endKey => this[Key.End];
        public KeyControl insertKey => this[Key.Insert];
        public KeyControl deleteKey => this[Key.Delete];
        public KeyControl capsLockKey => this[Key.CapsLock];
        public KeyControl numLockKey => this[Key.NumLock];
        public KeyControl printScreenKey => this[Key.PrintScreen];
        public KeyControl scrollLockKey => this[Key.ScrollLock];
        public KeyControl pauseKey => this[Key.Pause];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl numpadDivideKey => this[Key.NumpadDivide];
        public KeyControl numpadMultiplyKey => this[Key.NumpadMultiply];
        public KeyControl numpadPlusKey => this[Key.NumpadPlus];
        public KeyControl numpadMinusKey => this[Key.NumpadMinus];
        public KeyControl numpadPeriodKey => this[Key.NumpadPeriod];
        public KeyControl numpadEqualsKey => this[Key.NumpadEquals];
        public KeyControl numpad0Key => this[Key.Numpad0];
        public KeyControl numpad1Key => this[Key.Numpad1];
        public KeyControl numpad2Key => this[Key.Numpad2];
        public KeyControl numpad3Key => this[Key.Numpad3];
        public KeyControl numpad4Key => this[Key.Numpad4];
        public KeyControl numpad5Key => this[Key.Numpad5];
        public KeyControl numpad6Key => this[Key.Numpad6];
        public KeyControl numpad7Key => this[Key.Numpad7];
        public KeyControl numpad8Key => this[Key.Numpad8];
        public KeyControl numpad9Key => this[Key.Numpad9];
        public KeyControl f1Key => this[Key.F1];
        public KeyControl f2Key => this[Key.F2];
        public KeyControl f3Key => this[Key.F3];
        public KeyControl f4Key => this[Key.F4];
        public KeyControl f5Key => this[Key.F5];
        public KeyControl f6Key => this[Key.F6];
        public KeyControl f7Key => this[Key.F7];
        public KeyControl f8Key => this[Key.F8];
        public KeyControl f9Key => this[Key.F9];
        public KeyControl f10Key => this[Key.F10];
        public KeyControl f11Key => this[Key.F11];
        public KeyControl f12Key => this[Key.F12];
        public KeyControl oem1Key => this[Key.OEM1];
        public KeyControl oem2Key => this[Key.OEM2];
        public KeyControl oem3Key => this[Key.OEM3];
        public KeyControl oem4Key => this[Key.OEM4];
        public KeyControl oem5Key => this[Key.OEM5];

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
                // This stub picks the remaining keyboard with the latest update time. Unity
                // instead sets current to null when the current keyboard is removed.
                current = InputDevice.MostRecent<Keyboard>(InputSystem.s_Devices);
            }
        }

        internal static void ResetCurrent() => current = null;

        private ButtonControl AddCombinedKey(string name, string displayName, Key left, Key right)
        {
            var control = AddChild<ButtonControl>(name, displayName);
            control.m_Synthetic = true;
            var leftKey = this[left];
            var rightKey = this[right];
            control.m_Read = () => Mathf.Max(leftKey.ReadValue(), rightKey.ReadValue());
            return control;
        }

        private static string[] KeyUsages(Key key)
        {
            switch (key)
            {
                case Key.Enter:
                    return new[] { "Submit" };
                case Key.Escape:
                    return new[] { "Back", "Cancel" };
                default:
                    return null;
            }
        }

        private static string[] KeyAliases(Key key)
        {
            switch (key)
            {
                case Key.RightAlt:
                    return new[] { "altGr" };
                case Key.LeftMeta:
                    return new[] { "leftWindows", "leftApple", "leftCommand" };
                case Key.RightMeta:
                    return new[] { "rightWindows", "rightApple", "rightCommand" };
                default:
                    return null;
            }
        }
    }
}
