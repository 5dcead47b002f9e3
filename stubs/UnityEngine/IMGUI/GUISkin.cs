// Stand-in for UnityEngine.GUISkin (Unity's IMGUI module): the set of styles controls draw with, looked up
// by name. A new skin holds this stand-in's default styles (see CreateDefaultStyle).
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class GUISkin : ScriptableObject
    {
        private static GUIStyle _error;

        [SerializeField] private Font m_Font;
        [SerializeField] private GUIStyle m_box = CreateDefaultStyle("box");
        [SerializeField] private GUIStyle m_button = CreateDefaultStyle("button");
        [SerializeField] private GUIStyle m_toggle = CreateDefaultStyle("toggle");
        [SerializeField] private GUIStyle m_label = CreateDefaultStyle("label");
        [SerializeField] private GUIStyle m_textField = CreateDefaultStyle("textfield");
        [SerializeField] private GUIStyle m_textArea = CreateDefaultStyle("textarea");
        [SerializeField] private GUIStyle m_window = CreateDefaultStyle("window");
        [SerializeField] private GUIStyle m_ScrollView = CreateDefaultStyle("scrollview");
        [SerializeField] private GUIStyle m_horizontalScrollbar = CreateDefaultStyle("horizontalscrollbar");
        [SerializeField] private GUIStyle m_verticalScrollbar = CreateDefaultStyle("verticalscrollbar");
        [SerializeField] private GUIStyle[] m_CustomStyles = new GUIStyle[0];

        public Font font
        {
            get => m_Font;
            set => m_Font = value;
        }

        public GUIStyle box
        {
            get => m_box;
            set => m_box = value;
        }

        public GUIStyle button
        {
            get => m_button;
            set => m_button = value;
        }

        public GUIStyle toggle
        {
            get => m_toggle;
            set => m_toggle = value;
        }

        public GUIStyle label
        {
            get => m_label;
            set => m_label = value;
        }

        public GUIStyle textField
        {
            get => m_textField;
            set => m_textField = value;
        }

        public GUIStyle textArea
        {
            get => m_textArea;
            set => m_textArea = value;
        }

        public GUIStyle window
        {
            get => m_window;
            set => m_window = value;
        }

        public GUIStyle scrollView
        {
            get => m_ScrollView;
            set => m_ScrollView = value;
        }

        public GUIStyle horizontalScrollbar
        {
            get => m_horizontalScrollbar;
            set => m_horizontalScrollbar = value;
        }

        public GUIStyle verticalScrollbar
        {
            get => m_verticalScrollbar;
            set => m_verticalScrollbar = value;
        }

        public GUIStyle[] customStyles
        {
            get => m_CustomStyles;
            set => m_CustomStyles = value;
        }

        /// <summary>The style with that name (case ignored) among the built-in and custom styles, or null.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            if (string.IsNullOrEmpty(styleName))
            {
                return null;
            }
            foreach (GUIStyle style in new[] { m_box, m_button, m_toggle, m_label, m_textField, m_textArea, m_window,
                m_ScrollView, m_horizontalScrollbar, m_verticalScrollbar })
            {
                if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                {
                    return style;
                }
            }
            if (m_CustomStyles != null)
            {
                foreach (GUIStyle style in m_CustomStyles)
                {
                    if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                    {
                        return style;
                    }
                }
            }
            return null;
        }

        /// <summary>The named style; a missing name gives a placeholder style named "StyleNotFoundError".</summary>
        public GUIStyle GetStyle(string styleName)
        {
            // A missing name gives the placeholder silently in this stub; Unity also logs a
            // warning naming the style it could not find.
            return FindStyle(styleName) ?? (_error ??= new GUIStyle { name = "StyleNotFoundError" });
        }

        /// <summary>
        /// The stand-in's default look for a built-in style: text at the default size, margins of 4 between
        /// controls, padding around the text; buttons, labels, boxes and fields stretch across a layout row,
        /// toggles don't; a window leaves 20 pixels at the top for its title.
        /// </summary>
        internal static GUIStyle CreateDefaultStyle(string styleName)
        {
            var style = new GUIStyle { name = styleName };
            style.normal.textColor = Color.white;
            style.margin = new RectOffset(4, 4, 4, 4);
            style.stretchWidth = true;
            switch (styleName)
            {
                case "box":
                    style.padding = new RectOffset(4, 4, 4, 4);
                    style.alignment = TextAnchor.UpperCenter;
                    break;
                case "button":
                    style.padding = new RectOffset(6, 6, 3, 3);
                    style.alignment = TextAnchor.MiddleCenter;
                    break;
                case "toggle":
                    style.padding = new RectOffset(15, 0, 3, 0);
                    style.stretchWidth = false;
                    break;
                case "label":
                    style.padding = new RectOffset(2, 2, 1, 2);
                    break;
                case "textfield":
                case "textarea":
                    style.padding = new RectOffset(3, 3, 2, 2);
                    style.wordWrap = styleName == "textarea";
                    break;
                case "window":
                    style.padding = new RectOffset(8, 8, 20, 8);
                    style.margin = new RectOffset();
                    style.alignment = TextAnchor.UpperCenter;
                    break;
                default:
                    style.margin = new RectOffset();
                    style.stretchWidth = false;
                    break;
            }
            return style;
        }
    }
}
