// Stand-in-only: the state of the IMGUI pass being run (Unity keeps it inside the engine): the pass's
// event, the layout groups and roots, the coordinate offsets of windows, areas and scroll views, the
// record of drawn controls, and the driver input the pass serves.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    internal enum GuiInputKind
    {
        Click,
        Type,
        Drag,
    }

    /// <summary>One thing GuiDriver was asked to do: a click on a control, typing into a field, a window drag.</summary>
    internal sealed class GuiInput
    {
        public GuiInputKind Kind;
        /// <summary>Click: the control's text. Type: the text typed. Drag: the window's title.</summary>
        public string Text;
        /// <summary>Type: the text the field must show to take the typing; null for the first field.</summary>
        public string Match;
        public Vector2 Delta;
        public bool Handled;

        /// <summary>The events run for this input, each after its own Layout pass.</summary>
        public EventType[] Events => Kind == GuiInputKind.Click ? new[] { EventType.MouseDown, EventType.MouseUp }
            : Kind == GuiInputKind.Type ? new[] { EventType.KeyDown }
            : new[] { EventType.MouseDown, EventType.MouseDrag, EventType.MouseUp };

        public override string ToString()
        {
            return Kind == GuiInputKind.Click ? "Click \"" + Text + "\""
                : Kind == GuiInputKind.Type ? "Type \"" + Text + "\"" + (Match == null ? string.Empty : " into \"" + Match + "\"")
                : "Drag window \"" + Text + "\" by " + Delta;
        }
    }

    /// <summary>A GUI.Window call waiting for the end of the pass, with the GUI state of the call.</summary>
    internal sealed class GuiWindow
    {
        public int Id;
        public Rect Rect;
        public GUI.WindowFunction Func;
        public GUIContent Content;
        public GUIStyle Style;
        public GUISkin Skin;
        public Matrix4x4 Matrix;
        public Color Color;
        public Color BackgroundColor;
        public Color ContentColor;
        public bool Enabled;
    }

    internal static class GuiState
    {
        private static readonly List<GuiWindow> _windows = new List<GuiWindow>();
        private static readonly Dictionary<int, Rect> _movedWindows = new Dictionary<int, Rect>();
        private static readonly Rect LayoutDummy = new Rect(0f, 0f, 1f, 1f);
        private static readonly List<GuiLayoutGroup> _roots = new List<GuiLayoutGroup>();
        private static readonly List<Rect> _rootRects = new List<Rect>();
        private static readonly Stack<GuiLayoutGroup> _groups = new Stack<GuiLayoutGroup>();
        private static readonly Stack<Vector2> _offsets = new Stack<Vector2>();
        private static readonly Stack<GuiLayoutGroup> _areas = new Stack<GuiLayoutGroup>();
        private static int _rootCursor;
        private static GUISkin _defaultSkin;

        /// <summary>The type of event the current pass was started with (Use() does not change it).</summary>
        public static EventType Pass = EventType.Ignore;
        public static bool InPass;
        public static GuiInput Input;
        public static int LastControlId;
        public static Vector2 Offset;
        public static Rect LastRect = LayoutDummy;
        public static List<GuiControl> Drawing = new List<GuiControl>();
        public static List<GuiControl> LastFrame = new List<GuiControl>();

        /// <summary>Set while a window that the driver drags runs its function; DragWindow moves it.</summary>
        public static bool DraggingWindow;
        public static bool WindowDragged;

        public static bool IsLayout => Pass == EventType.Layout;

        /// <summary>The skin GUI.skin gives when none is set: built once, rebuilt after a host reset destroyed it.</summary>
        public static GUISkin DefaultSkin
        {
            get
            {
                if (_defaultSkin == null)
                {
                    _defaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                    _defaultSkin.name = "DefaultSkin";
                }
                return _defaultSkin;
            }
        }

        /// <summary>Starts a pass: fresh GUI state, a screen-sized root group; a Layout pass forgets the previous layout.</summary>
        public static void BeginPass(EventType type, GuiInput input, Event e)
        {
            Pass = type;
            Input = input;
            InPass = true;
            Event.current = e;
            GUI.ResetState();
            LastControlId = 0;
            LastRect = LayoutDummy;
            _groups.Clear();
            _offsets.Clear();
            _areas.Clear();
            _windows.Clear();
            Offset = Vector2.zero;
            DraggingWindow = false;
            WindowDragged = false;
            if (type == EventType.Layout)
            {
                _roots.Clear();
                _rootRects.Clear();
            }
            if (type == EventType.Repaint)
            {
                Drawing = new List<GuiControl>();
            }
            _rootCursor = 0;
            BeginRoot(new Rect(0f, 0f, Screen.width, Screen.height), GUIStyle.none);
        }

        /// <summary>Ends a pass: closes what OnGUI code left open and lays out the screen's root group.</summary>
        public static void EndPass()
        {
            GuiLayoutGroup screen = _roots.Count > 0 ? _roots[0] : null;
            while (_groups.Count > 0)
            {
                GuiLayoutGroup group = _groups.Pop();
                if (IsLayout && group == screen)
                {
                    group.LayoutInside(_rootRects[0]);
                }
            }
            if (Pass == EventType.Repaint)
            {
                LastFrame = Drawing;
            }
            Event.current = null;
            Input = null;
            InPass = false;
            Pass = EventType.Ignore;
        }

        public static void Reset()
        {
            _roots.Clear();
            _rootRects.Clear();
            _groups.Clear();
            _offsets.Clear();
            _areas.Clear();
            _windows.Clear();
            _movedWindows.Clear();
            Offset = Vector2.zero;
            Drawing = new List<GuiControl>();
            LastFrame = new List<GuiControl>();
            Input = null;
            InPass = false;
            Pass = EventType.Ignore;
            Event.current = null;
            _defaultSkin = null;
            GUI.ResetState();
        }

        // ---- windows ----

        /// <summary>Queues a window for the end of the pass; returns its rect, moved if a drag moved it.</summary>
        public static Rect AddWindow(int id, Rect rect, GUI.WindowFunction func, GUIContent content, GUIStyle style)
        {
            if (_movedWindows.TryGetValue(id, out Rect moved))
            {
                _movedWindows.Remove(id);
                rect = moved;
            }
            if (!InPass)
            {
                return rect;
            }
            _windows.Add(new GuiWindow
            {
                Id = id,
                Rect = rect,
                Func = func,
                Content = new GUIContent(content ?? GUIContent.none),
                Style = style,
                Skin = GUI.skin,
                Matrix = GUI.matrix,
                Color = GUI.color,
                BackgroundColor = GUI.backgroundColor,
                ContentColor = GUI.contentColor,
                Enabled = GUI.enabled,
            });
            return rect;
        }

        /// <summary>Runs the windows queued in this pass, in call order (windows opened by windows too).</summary>
        public static void RunWindows()
        {
            for (int i = 0; i < _windows.Count; i++)
            {
                RunWindow(_windows[i]);
            }
            _windows.Clear();
        }

        private static void RunWindow(GuiWindow window)
        {
            GUISkin skin = GUI.skin;
            Matrix4x4 matrix = GUI.matrix;
            Color color = GUI.color;
            Color backgroundColor = GUI.backgroundColor;
            Color contentColor = GUI.contentColor;
            bool enabled = GUI.enabled;
            GUI.skin = window.Skin;
            GUI.matrix = window.Matrix;
            GUI.color = window.Color;
            GUI.backgroundColor = window.BackgroundColor;
            GUI.contentColor = window.ContentColor;
            GUI.enabled = window.Enabled;

            Rect rect = window.Rect;
            Record(GuiControlKind.Window, rect, window.Content, window.Style, null, false);
            Event e = Event.current;
            DraggingWindow = Input != null && Input.Kind == GuiInputKind.Drag && !Input.Handled && Input.Text == window.Content.text;
            WindowDragged = false;
            Vector2 savedMouse = e != null ? e.mousePosition : Vector2.zero;
            if (DraggingWindow && e != null)
            {
                // The grab point, in window coordinates: the middle of the title bar.
                e.mousePosition = new Vector2(rect.width / 2f, Mathf.Min(5f, rect.height / 2f));
            }
            PushOffset(rect.position);
            GuiLayoutGroup root = BeginRoot(new Rect(0f, 0f, rect.width, rect.height), window.Style);
            try
            {
                window.Func?.Invoke(window.Id);
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                EndRoot(root);
                PopOffset();
                if (e != null)
                {
                    e.mousePosition = savedMouse;
                }
            }
            if (DraggingWindow && WindowDragged)
            {
                _movedWindows[window.Id] = new Rect(rect.position + Input.Delta, rect.size);
            }
            DraggingWindow = false;
            WindowDragged = false;

            GUI.skin = skin;
            GUI.matrix = matrix;
            GUI.color = color;
            GUI.backgroundColor = backgroundColor;
            GUI.contentColor = contentColor;
            GUI.enabled = enabled;
        }

        // ---- layout ----

        /// <summary>
        /// Opens a layout root laid out inside rect (local to the current offset): the screen, a window, an
        /// area. The Layout pass makes it; later passes take the one made at the same place in the order.
        /// </summary>
        public static GuiLayoutGroup BeginRoot(Rect rect, GUIStyle style)
        {
            GuiLayoutGroup root;
            if (IsLayout || _rootCursor >= _roots.Count)
            {
                root = new GuiLayoutGroup(true, style, null) { IsFallback = !IsLayout };
                root.Rect = rect;
                _roots.Add(root);
                _rootRects.Add(rect);
            }
            else
            {
                root = _roots[_rootCursor];
            }
            _rootCursor++;
            root.BeginPass();
            _groups.Push(root);
            return root;
        }

        /// <summary>Closes a root (and anything left open in it); in the Layout pass it is measured and placed now.</summary>
        public static void EndRoot(GuiLayoutGroup root)
        {
            if (!_groups.Contains(root))
            {
                return;
            }
            while (_groups.Count > 0 && _groups.Pop() != root)
            {
            }
            if (IsLayout)
            {
                root.LayoutInside(_rootRects[_roots.IndexOf(root)]);
            }
        }

        /// <summary>
        /// The layout entry for a GUILayout call. The Layout pass records the made entry; later passes hand
        /// out the recorded one (placed); if the calls differ from the Layout pass, the made entry is placed
        /// after the last one instead.
        /// </summary>
        public static T Next<T>(T made) where T : GuiLayoutEntry
        {
            if (_groups.Count == 0)
            {
                // Outside any pass: the entry keeps its natural size at the origin.
                made.CalcWidth();
                made.SetHorizontal(0f, made.PrefWidth);
                made.CalcHeight();
                made.SetVertical(0f, made.PrefHeight);
                LastRect = made.Rect;
                return made;
            }
            GuiLayoutGroup group = _groups.Peek();
            if (IsLayout)
            {
                group.Entries.Add(made);
                LastRect = LayoutDummy;
                return made;
            }
            T entry = made;
            if (!group.IsFallback && group.Cursor < group.Entries.Count && SameKind(group.Entries[group.Cursor], made))
            {
                entry = (T)group.Entries[group.Cursor];
                group.Cursor++;
            }
            else
            {
                group.Cursor = group.Entries.Count;
                if (made is GuiLayoutGroup madeGroup)
                {
                    madeGroup.IsFallback = true;
                }
                group.PlaceFallback(made);
            }
            group.Handed(entry.Rect);
            LastRect = entry.Rect;
            return entry;
        }

        /// <summary>Whether GUILayout entries now go down (true) or across.</summary>
        public static bool CurrentIsVertical => _groups.Count == 0 || _groups.Peek().IsVertical;

        public static void BeginArea(Rect rect, GUIStyle style)
        {
            _areas.Push(BeginRoot(rect, style));
        }

        public static void EndArea()
        {
            if (_areas.Count == 0)
            {
                Debug.LogError("GUILayout: EndArea has no matching BeginArea.");
                return;
            }
            EndRoot(_areas.Pop());
        }

        private static bool SameKind(GuiLayoutEntry recorded, GuiLayoutEntry made)
        {
            return recorded.GetType() == made.GetType()
                && (!(recorded is GuiLayoutGroup a) || a.IsVertical == ((GuiLayoutGroup)made).IsVertical);
        }

        /// <summary>A control's rect: the Layout pass gives a placeholder, later passes the placed rect.</summary>
        public static Rect NextRect(GuiLayoutEntry made)
        {
            GuiLayoutEntry entry = Next(made);
            return IsLayout ? LayoutDummy : entry.Rect;
        }

        public static T BeginGroup<T>(T made) where T : GuiLayoutGroup
        {
            T group = Next(made);
            group.BeginPass();
            _groups.Push(group);
            return group;
        }

        public static void EndGroup()
        {
            // The root of the screen, a window or an area is closed by its own End, never by EndHorizontal etc.
            if (_groups.Count <= 1 || _roots.Contains(_groups.Peek()))
            {
                Debug.LogError("GUILayout: an End call has no matching Begin call.");
                return;
            }
            GuiLayoutGroup group = _groups.Pop();
            LastRect = IsLayout ? LayoutDummy : group.Rect;
            if (!IsLayout && _groups.Count > 0)
            {
                _groups.Peek().Handed(group.Rect);
            }
        }

        // ---- coordinates ----

        public static void PushOffset(Vector2 local)
        {
            _offsets.Push(Offset);
            Offset += local;
        }

        public static void PopOffset()
        {
            if (_offsets.Count > 0)
            {
                Offset = _offsets.Pop();
            }
        }

        /// <summary>A rect local to the current window/area/scroll view, in screen pixels (through GUI.matrix).</summary>
        public static Rect ToScreen(Rect local)
        {
            Matrix4x4 matrix = GUI.matrix;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(local.xMin + Offset.x, local.yMin + Offset.y, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(local.xMax + Offset.x, local.yMax + Offset.y, 0f));
            return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        // ---- records and input ----

        /// <summary>Notes a drawn control; only the Repaint pass draws, so only it records.</summary>
        public static void Record(GuiControlKind kind, Rect rect, GUIContent content, GUIStyle style, string value, bool isOn)
        {
            if (Pass != EventType.Repaint)
            {
                return;
            }
            Drawing.Add(new GuiControl(kind, ToScreen(rect), content?.text ?? string.Empty, content?.tooltip ?? string.Empty,
                value, isOn, GUI.enabled, GUI.color * GUI.contentColor, style?.name ?? string.Empty));
        }

        /// <summary>
        /// Whether a button or toggle showing text takes the driver's click in this pass: the mouse-down pass
        /// grabs it (the event is used), the mouse-up pass completes the click. Disabled controls take none.
        /// </summary>
        public static bool TakeClick(string text)
        {
            Event e = Event.current;
            GuiInput input = Input;
            if (input == null || e == null || input.Kind != GuiInputKind.Click || input.Handled || !GUI.enabled
                || input.Text != (text ?? string.Empty))
            {
                return false;
            }
            if (e.type == EventType.MouseDown)
            {
                e.Use();
                return false;
            }
            if (e.type == EventType.MouseUp)
            {
                e.Use();
                input.Handled = true;
                return true;
            }
            return false;
        }

        /// <summary>Whether a text field showing current takes the driver's typing in this pass, and the text it then holds.</summary>
        public static bool TakeTyping(string current, int maxLength, out string typed)
        {
            typed = current;
            Event e = Event.current;
            GuiInput input = Input;
            if (input == null || e == null || input.Kind != GuiInputKind.Type || input.Handled || !GUI.enabled
                || e.type != EventType.KeyDown || (input.Match != null && input.Match != (current ?? string.Empty)))
            {
                return false;
            }
            e.Use();
            input.Handled = true;
            typed = input.Text ?? string.Empty;
            if (maxLength >= 0 && typed.Length > maxLength)
            {
                typed = typed.Substring(0, maxLength);
            }
            return true;
        }
    }
}
