// Stand-in-only (no Unity counterpart): runs the OnGUI passes each host frame, as Unity does, and lets a
// run give IMGUI input and read what was drawn. Click a control by its text, type into a field, drag a
// window by its title; Controls lists what the last Repaint pass drew.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public enum GuiControlKind
    {
        Label,
        Box,
        Button,
        Toggle,
        TextField,
        TextArea,
        Texture,
        Window,
    }

    /// <summary>One control drawn by a Repaint pass.</summary>
    public sealed class GuiControl
    {
        internal GuiControl(GuiControlKind kind, Rect rect, string text, string tooltip, string value, bool isOn,
            bool enabled, Color color, string styleName)
        {
            Kind = kind;
            Rect = rect;
            Text = text;
            Tooltip = tooltip;
            Value = value;
            IsOn = isOn;
            Enabled = enabled;
            Color = color;
            StyleName = styleName;
        }

        public GuiControlKind Kind { get; }
        /// <summary>Where it was drawn, in screen pixels from the top left (window, scroll and GUI.matrix applied).</summary>
        public Rect Rect { get; }
        /// <summary>The content's text (a window: its title).</summary>
        public string Text { get; }
        public string Tooltip { get; }
        /// <summary>A text field's or text area's text; null for other kinds.</summary>
        public string Value { get; }
        /// <summary>A toggle's state as drawn.</summary>
        public bool IsOn { get; }
        /// <summary>GUI.enabled when it was drawn: a disabled control takes no click or typing.</summary>
        public bool Enabled { get; }
        /// <summary>GUI.color times GUI.contentColor when it was drawn.</summary>
        public Color Color { get; }
        public string StyleName { get; }

        public override string ToString()
        {
            return Kind + " \"" + Text + "\" " + Rect + (Value != null ? " value \"" + Value + "\"" : string.Empty)
                + (Kind == GuiControlKind.Toggle ? (IsOn ? " on" : " off") : string.Empty) + (Enabled ? string.Empty : " disabled");
        }
    }

    public static class GuiDriver
    {
        private static readonly List<GuiInput> _queued = new List<GuiInput>();
        private static List<string> _missed = new List<string>();

        /// <summary>What the last Repaint pass drew, in drawing order.</summary>
        public static IReadOnlyList<GuiControl> Controls => GuiState.LastFrame;

        /// <summary>The inputs of the last frame that no control took (nothing drawn with that text, or disabled).</summary>
        public static IReadOnlyList<string> Missed => _missed;

        /// <summary>
        /// On the next frame, clicks the first enabled button or toggle drawn with this text: GUI.Button
        /// returns true (GUI.Toggle returns the flipped value) on that frame, in the mouse-up pass.
        /// </summary>
        public static void Click(string text)
        {
            _queued.Add(new GuiInput { Kind = GuiInputKind.Click, Text = text ?? string.Empty });
        }

        /// <summary>On the next frame, the first enabled text field or area drawn returns this text.</summary>
        public static void Type(string text)
        {
            _queued.Add(new GuiInput { Kind = GuiInputKind.Type, Text = text ?? string.Empty });
        }

        /// <summary>On the next frame, the first enabled text field or area drawn showing currentText returns text.</summary>
        public static void Type(string currentText, string text)
        {
            _queued.Add(new GuiInput { Kind = GuiInputKind.Type, Text = text ?? string.Empty, Match = currentText ?? string.Empty });
        }

        /// <summary>
        /// On the next frame, drags the window with this title by delta, grabbing it in the middle of its
        /// title bar: it moves if its function calls GUI.DragWindow with a rect holding that point.
        /// </summary>
        public static void Drag(string windowTitle, Vector2 delta)
        {
            _queued.Add(new GuiInput { Kind = GuiInputKind.Drag, Text = windowTitle ?? string.Empty, Delta = delta });
        }

        /// <summary>The first control the last Repaint pass drew with this text, or null.</summary>
        public static GuiControl Find(string text)
        {
            foreach (GuiControl control in GuiState.LastFrame)
            {
                if (control.Text == text)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>The first control of that kind the last Repaint pass drew with this text, or null.</summary>
        public static GuiControl Find(GuiControlKind kind, string text)
        {
            foreach (GuiControl control in GuiState.LastFrame)
            {
                if (control.Kind == kind && control.Text == text)
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>The texts of the last frame's controls of one kind, in drawing order.</summary>
        public static List<string> Texts(GuiControlKind kind)
        {
            var texts = new List<string>();
            foreach (GuiControl control in GuiState.LastFrame)
            {
                if (control.Kind == kind)
                {
                    texts.Add(control.Text);
                }
            }
            return texts;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.AfterLateUpdate += RunFrame;
            Host.Resetting += Reset;
        }

        /// <summary>
        /// One frame of IMGUI, as Unity runs it: each queued input as its events, each event after a Layout
        /// pass, then a Layout pass and a Repaint pass. A pass calls OnGUI on every active and enabled behaviour.
        /// </summary>
        internal static void RunFrame()
        {
            var inputs = new List<GuiInput>(_queued);
            _queued.Clear();
            var missed = new List<string>();
            foreach (GuiInput input in inputs)
            {
                foreach (EventType type in input.Events)
                {
                    RunPass(EventType.Layout, null);
                    RunPass(type, input);
                }
                if (!input.Handled)
                {
                    missed.Add(input.ToString());
                }
            }
            RunPass(EventType.Layout, null);
            RunPass(EventType.Repaint, null);
            _missed = missed;
        }

        private static void RunPass(EventType type, GuiInput input)
        {
            var e = new Event { type = type };
            if (input != null)
            {
                e.button = 0;
                e.clickCount = input.Kind == GuiInputKind.Click ? 1 : 0;
                if (input.Kind == GuiInputKind.Click)
                {
                    // Where the control was last drawn, when it was (else the origin).
                    GuiControl drawn = Find(input.Text);
                    e.mousePosition = drawn != null ? drawn.Rect.center : Vector2.zero;
                }
                else if (input.Kind == GuiInputKind.Drag && type == EventType.MouseDrag)
                {
                    e.delta = input.Delta;
                }
                else if (input.Kind == GuiInputKind.Type && input.Text.Length > 0)
                {
                    e.character = input.Text[input.Text.Length - 1];
                }
            }
            GuiState.BeginPass(type, input, e);
            try
            {
                Host.SendToAll("OnGUI");
                GuiState.RunWindows();
            }
            finally
            {
                GuiState.EndPass();
            }
        }

        private static void Reset()
        {
            _queued.Clear();
            _missed = new List<string>();
            GuiState.Reset();
        }
    }
}
