// Stand-in for UnityEngine.GUILayout (Unity's IMGUI module): controls placed by the automatic layout
// (see StandIn.GuiLayoutGroup), groups, scroll views, areas, their using-scopes and the layout options.
using StandIn;

namespace UnityEngine
{
    public static class GUILayout
    {
        // ---- Label, Box ----

        public static void Label(string text, params GUILayoutOption[] options) => Label(new GUIContent(text), GUI.skin.label, options);

        public static void Label(Texture image, params GUILayoutOption[] options) => Label(new GUIContent(image), GUI.skin.label, options);

        public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content, GUI.skin.label, options);

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Label(new GUIContent(text), style, options);

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Label(GuiState.NextRect(GuiLayoutEntry.ForContent(content, style, options)), content, style);
        }

        public static void Box(string text, params GUILayoutOption[] options) => Box(new GUIContent(text), GUI.skin.box, options);

        public static void Box(GUIContent content, params GUILayoutOption[] options) => Box(content, GUI.skin.box, options);

        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Box(new GUIContent(text), style, options);

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Box(GuiState.NextRect(GuiLayoutEntry.ForContent(content, style, options)), content, style);
        }

        // ---- Button, Toggle ----

        public static bool Button(string text, params GUILayoutOption[] options) => Button(new GUIContent(text), GUI.skin.button, options);

        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content, GUI.skin.button, options);

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Button(new GUIContent(text), style, options);

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Button(GuiState.NextRect(GuiLayoutEntry.ForContent(content, style, options)), content, style);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
            => Toggle(value, new GUIContent(text), GUI.skin.toggle, options);

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options)
            => Toggle(value, content, GUI.skin.toggle, options);

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
            => Toggle(value, new GUIContent(text), style, options);

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.Toggle(GuiState.NextRect(GuiLayoutEntry.ForContent(content, style, options)), value, content, style);
        }

        // ---- TextField, TextArea ----

        public static string TextField(string text, params GUILayoutOption[] options) => TextField(text, -1, GUI.skin.textField, options);

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
            => TextField(text, maxLength, GUI.skin.textField, options);

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) => TextField(text, -1, style, options);

        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            Rect rect = GuiState.NextRect(GuiLayoutEntry.ForContent(new GUIContent(text), style, options));
            return GUI.TextField(rect, text, maxLength, style);
        }

        public static string TextArea(string text, params GUILayoutOption[] options) => TextArea(text, -1, GUI.skin.textArea, options);

        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options)
            => TextArea(text, maxLength, GUI.skin.textArea, options);

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => TextArea(text, -1, style, options);

        public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            Rect rect = GuiState.NextRect(GuiLayoutEntry.ForContent(new GUIContent(text), style, options));
            return GUI.TextArea(rect, text, maxLength, style);
        }

        // ---- Spaces ----

        /// <summary>Empty room of that many pixels along the current group.</summary>
        public static void Space(float pixels)
        {
            bool vertical = GuiState.CurrentIsVertical;
            var entry = new GuiLayoutEntry(vertical ? new Vector2(0f, pixels) : new Vector2(pixels, 0f), false, false, null, null, null);
            GuiState.Next(entry);
        }

        /// <summary>Room that takes what is left along the current group (shared with other stretching entries).</summary>
        public static void FlexibleSpace()
        {
            bool vertical = GuiState.CurrentIsVertical;
            var entry = new GuiLayoutEntry(Vector2.zero, !vertical, vertical, null, null, null);
            GuiState.Next(entry);
        }

        // ---- Groups ----

        public static void BeginHorizontal(params GUILayoutOption[] options) => BeginHorizontal(GUIStyle.none, options);

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            GuiState.BeginGroup(new GuiLayoutGroup(false, style, options));
        }

        public static void EndHorizontal()
        {
            GuiState.EndGroup();
        }

        public static void BeginVertical(params GUILayoutOption[] options) => BeginVertical(GUIStyle.none, options);

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            GuiState.BeginGroup(new GuiLayoutGroup(true, style, options));
        }

        public static void EndVertical()
        {
            GuiState.EndGroup();
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
            => BeginScrollView(scrollPosition, false, false, GUI.skin.scrollView, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
            => BeginScrollView(scrollPosition, false, false, style, options);

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            params GUILayoutOption[] options)
            => BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, GUI.skin.scrollView, options);

        /// <summary>
        /// Starts a scroll view: the entries inside are laid out in a content area the view shows from
        /// scrollPosition. Returns the position kept within the content (unchanged in the Layout pass).
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
            GUIStyle style, params GUILayoutOption[] options)
        {
            // alwaysShowHorizontal and alwaysShowVertical are ignored in this stub; in Unity they
            // keep the matching scrollbar shown even when the content fits inside the view.
            GuiScrollGroup view = GuiState.BeginGroup(new GuiScrollGroup(style, options));
            // The returned position changes only through this clamp in this stub, unlike Unity,
            // whose scroll view also returns the position its scrollbars were dragged to.
            if (!GuiState.IsLayout)
            {
                Vector2 max = view.MaxScroll;
                scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0f, max.x), Mathf.Clamp(scrollPosition.y, 0f, max.y));
            }
            GuiState.PushOffset(new Vector2(view.Rect.x + view.Padding.left, view.Rect.y + view.Padding.top) - scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GuiState.PopOffset();
            GuiState.EndGroup();
        }

        public static void BeginArea(Rect screenRect) => BeginArea(screenRect, GUIContent.none, GUIStyle.none);

        public static void BeginArea(Rect screenRect, string text) => BeginArea(screenRect, new GUIContent(text), GUIStyle.none);

        public static void BeginArea(Rect screenRect, GUIStyle style) => BeginArea(screenRect, GUIContent.none, style);

        public static void BeginArea(Rect screenRect, string text, GUIStyle style) => BeginArea(screenRect, new GUIContent(text), style);

        /// <summary>Starts a fixed area: the entries inside are laid out in it, in its own coordinates.</summary>
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
        {
            // The box is drawn only for content with text or an image; Unity's area also draws a
            // style that is not GUIStyle.none behind empty content.
            if (content != null && (content.text.Length > 0 || content.image != null))
            {
                GUI.Box(screenRect, content, style);
            }
            GuiState.PushOffset(screenRect.position);
            GuiState.BeginArea(new Rect(0f, 0f, screenRect.width, screenRect.height), style);
        }

        public static void EndArea()
        {
            GuiState.EndArea();
            GuiState.PopOffset();
        }

        // ---- Options ----

        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.FixedWidth, width);

        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth);

        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(GUILayoutOption.Type.MaxWidth, maxWidth);

        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.FixedHeight, height);

        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight);

        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption(GUILayoutOption.Type.MaxHeight, maxHeight);

        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.StretchWidth, expand ? 1f : 0f);

        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Type.StretchHeight, expand ? 1f : 0f);

        // ---- Scopes ----

        public class HorizontalScope : GUI.Scope
        {
            public HorizontalScope(params GUILayoutOption[] options)
            {
                BeginHorizontal(options);
            }

            public HorizontalScope(GUIStyle style, params GUILayoutOption[] options)
            {
                BeginHorizontal(style, options);
            }

            protected override void CloseScope()
            {
                EndHorizontal();
            }
        }

        public class VerticalScope : GUI.Scope
        {
            public VerticalScope(params GUILayoutOption[] options)
            {
                BeginVertical(options);
            }

            public VerticalScope(GUIStyle style, params GUILayoutOption[] options)
            {
                BeginVertical(style, options);
            }

            protected override void CloseScope()
            {
                EndVertical();
            }
        }

        public class ScrollViewScope : GUI.Scope
        {
            public ScrollViewScope(Vector2 scrollPosition, params GUILayoutOption[] options)
            {
                this.scrollPosition = BeginScrollView(scrollPosition, options);
            }

            public ScrollViewScope(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
                params GUILayoutOption[] options)
            {
                this.scrollPosition = BeginScrollView(scrollPosition, alwaysShowHorizontal, alwaysShowVertical, options);
            }

            public ScrollViewScope(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
            {
                this.scrollPosition = BeginScrollView(scrollPosition, style, options);
            }

            public Vector2 scrollPosition { get; }

            protected override void CloseScope()
            {
                EndScrollView();
            }
        }

        public class AreaScope : GUI.Scope
        {
            public AreaScope(Rect screenRect)
            {
                BeginArea(screenRect);
            }

            public AreaScope(Rect screenRect, string text)
            {
                BeginArea(screenRect, text);
            }

            public AreaScope(Rect screenRect, string text, GUIStyle style)
            {
                BeginArea(screenRect, text, style);
            }

            public AreaScope(Rect screenRect, GUIContent content, GUIStyle style)
            {
                BeginArea(screenRect, content, style);
            }

            protected override void CloseScope()
            {
                EndArea();
            }
        }
    }
}
