// Stand-in for UnityEngine.GUI (Unity's IMGUI module): controls placed by hand, the GUI state (color,
// enabled, matrix, skin...), windows and GUI.Scope. Drawing means recording the control for
// StandIn.GuiDriver.Controls (Repaint pass); a button returns true when the driver clicks it.
using System;
using StandIn;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin _skin;
        private static Color _color = Color.white;
        private static Color _backgroundColor = Color.white;
        private static Color _contentColor = Color.white;
        private static Matrix4x4 _matrix = Matrix4x4.identity;

        /// <summary>Tints everything drawn (background and content).</summary>
        public static Color color
        {
            get => _color;
            set => _color = value;
        }

        public static Color backgroundColor
        {
            get => _backgroundColor;
            set => _backgroundColor = value;
        }

        public static Color contentColor
        {
            get => _contentColor;
            set => _contentColor = value;
        }

        /// <summary>While false, controls are drawn disabled and take no input.</summary>
        public static bool enabled { get; set; } = true;

        /// <summary>Set when a control's value changed through input in this pass.</summary>
        public static bool changed { get; set; }

        public static int depth { get; set; }

        /// <summary>Maps GUI coordinates to the screen.</summary>
        public static Matrix4x4 matrix
        {
            get => _matrix;
            set => _matrix = value;
        }

        /// <summary>The skin controls use; setting null goes back to the default skin.</summary>
        public static GUISkin skin
        {
            get => _skin != null ? _skin : GuiState.DefaultSkin;
            set => _skin = value;
        }

        /// <summary>Each OnGUI pass starts from the default state: default skin, white colors, enabled, no transform.</summary>
        internal static void ResetState()
        {
            _skin = null;
            _color = Color.white;
            _backgroundColor = Color.white;
            _contentColor = Color.white;
            _matrix = Matrix4x4.identity;
            enabled = true;
            changed = false;
            depth = 0;
        }

        // ---- Label, Box ----

        public static void Label(Rect position, string text) => Label(position, new GUIContent(text), skin.label);

        public static void Label(Rect position, GUIContent content) => Label(position, content, skin.label);

        public static void Label(Rect position, string text, GUIStyle style) => Label(position, new GUIContent(text), style);

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            GuiState.Record(GuiControlKind.Label, position, content, style, null, false);
        }

        public static void Box(Rect position, string text) => Box(position, new GUIContent(text), skin.box);

        public static void Box(Rect position, GUIContent content) => Box(position, content, skin.box);

        public static void Box(Rect position, string text, GUIStyle style) => Box(position, new GUIContent(text), style);

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            GuiState.Record(GuiControlKind.Box, position, content, style, null, false);
        }

        public static void DrawTexture(Rect position, Texture image) => DrawTexture(position, image, ScaleMode.StretchToFill);

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            if (image == null)
            {
                Debug.LogError("Texture is null");
                return;
            }
            GuiState.Record(GuiControlKind.Texture, position, new GUIContent(image.name, image), GUIStyle.none, null, false);
        }

        // ---- Button, Toggle ----

        public static bool Button(Rect position, string text) => Button(position, new GUIContent(text), skin.button);

        public static bool Button(Rect position, GUIContent content) => Button(position, content, skin.button);

        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, new GUIContent(text), style);

        /// <summary>True in the pass where the click on it completes (mouse up).</summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            GuiState.Record(GuiControlKind.Button, position, content, style, null, false);
            return GuiState.TakeClick(content?.text);
        }

        public static bool Toggle(Rect position, bool value, string text) => Toggle(position, value, new GUIContent(text), skin.toggle);

        public static bool Toggle(Rect position, bool value, GUIContent content) => Toggle(position, value, content, skin.toggle);

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Toggle(position, value, new GUIContent(text), style);

        /// <summary>The value, flipped in the pass where a click on it completes.</summary>
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            GuiState.Record(GuiControlKind.Toggle, position, content, style, null, value);
            if (!GuiState.TakeClick(content?.text))
            {
                return value;
            }
            changed = true;
            return !value;
        }

        // ---- TextField, TextArea ----

        public static string TextField(Rect position, string text) => TextField(position, text, -1, skin.textField);

        public static string TextField(Rect position, string text, int maxLength) => TextField(position, text, maxLength, skin.textField);

        public static string TextField(Rect position, string text, GUIStyle style) => TextField(position, text, -1, style);

        /// <summary>The text, or what the driver typed into it (cut to maxLength when that is not negative).</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            return DoTextField(GuiControlKind.TextField, position, text, maxLength, style);
        }

        public static string TextArea(Rect position, string text) => TextArea(position, text, -1, skin.textArea);

        public static string TextArea(Rect position, string text, int maxLength) => TextArea(position, text, maxLength, skin.textArea);

        public static string TextArea(Rect position, string text, GUIStyle style) => TextArea(position, text, -1, style);

        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style)
        {
            return DoTextField(GuiControlKind.TextArea, position, text, maxLength, style);
        }

        private static string DoTextField(GuiControlKind kind, Rect position, string text, int maxLength, GUIStyle style)
        {
            text ??= string.Empty;
            GuiState.Record(kind, position, new GUIContent(text), style, text, false);
            if (!GuiState.TakeTyping(text, maxLength, out string typed))
            {
                return text;
            }
            if (typed != text)
            {
                changed = true;
            }
            return typed;
        }

        // ---- Windows ----

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
            => Window(id, clientRect, func, new GUIContent(text), skin.window);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content)
            => Window(id, clientRect, func, content, skin.window);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
            => Window(id, clientRect, func, new GUIContent(text), style);

        /// <summary>
        /// Draws a window. As in Unity, func(id) runs after the OnGUI calls of the pass (so the window is
        /// drawn over them), with the skin, colors, enabled state and matrix in effect at this call; its
        /// content is in window coordinates, with its own GUILayout root sized by the window rect and padded
        /// by the style. Returns the rect, moved if a drag of the window was handled since the last call.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
        {
            return GuiState.AddWindow(id, clientRect, func, content, style ?? GUIStyle.none);
        }

        /// <summary>Lets the whole window be dragged.</summary>
        public static void DragWindow()
        {
            DragWindow(new Rect(0f, 0f, 10000f, 10000f));
        }

        /// <summary>Lets the window be dragged by this part of it (window coordinates).</summary>
        public static void DragWindow(Rect position)
        {
            Event e = Event.current;
            GuiInput input = GuiState.Input;
            if (!GuiState.DraggingWindow || e == null || input == null || !position.Contains(e.mousePosition))
            {
                return;
            }
            if (e.type == EventType.MouseDown || e.type == EventType.MouseUp)
            {
                e.Use();
            }
            else if (e.type == EventType.MouseDrag)
            {
                e.Use();
                GuiState.WindowDragged = true;
                input.Handled = true;
            }
        }

        // ---- Groups ----

        /// <summary>Starts a group: the controls inside are placed relative to its position.</summary>
        public static void BeginGroup(Rect position)
        {
            GuiState.PushOffset(position.position);
        }

        public static void EndGroup()
        {
            GuiState.PopOffset();
        }

        /// <summary>Base of the using-scopes (GUILayout.HorizontalScope...): Dispose closes the scope once.</summary>
        public abstract class Scope : IDisposable
        {
            private bool _disposed;

            protected abstract void CloseScope();

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                CloseScope();
            }
        }
    }
}
