/*
 * Draws a text box with IMGUI while `show` is set. The text and style fields are copied into one
 * cached GUIContent and GUIStyle on every OnGUI call, and both are passed with `_anchors` to the
 * GuiBox extension.
 */
using Rentetor.Tools.IMGUI;
using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    [AddComponentMenu("Rentetor/Tools/IMGUI/ImguiBoxText")]
    public class ImguiBoxText : MonoBehaviour
    {
        [SerializeField] int _fontSize = 24;
        [SerializeField] private FontStyle _fontStyle;
        [SerializeField] private TextAnchor _alignment;
        [SerializeField] private Color _fontColor;
        /// <summary>
        /// Passed unchanged to GuiBox on each draw.
        /// </summary>
        [SerializeField] private Vector2 _anchors = new Vector2(0.9f, 0.9f);

        public bool show;
        public string text;

        private GUIContent _content = null;
        private GUIStyle _style = null;

        /// <summary>
        /// Created on first use and then reused, so OnGUI does not allocate a new content or style
        /// on each IMGUI event.
        /// </summary>
        private GUIContent Content => _content ??= new GUIContent(string.Empty);
        private GUIStyle Style => _style ??= new GUIStyle();

        private void OnGUI()
        {
            if (!show) { return; }

            // Fields are copied on every call, so inspector edits or changes to `text` show up on
            // the next OnGUI event.
            Content.text = text;
            Style.fontSize = _fontSize;
            Style.fontStyle = _fontStyle;
            Style.alignment = _alignment;
            Style.normal.textColor = _fontColor;
            this.GuiBox(Content, Style, _anchors);
        }
    }
}
