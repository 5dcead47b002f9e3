/*
 * Shows a frame-rate readout on screen. Update measures each frame's rate, and OnGUI draws the
 * latest value with the configured font size, style, colour and anchor position.
 */
using UnityEngine;

namespace Rentetor.Tools.Framerate
{
    [AddComponentMenu("Rentetor/Tools/Framerate/FPSCounter")]
    public class FPSCounter : MonoBehaviour
    {
        [SerializeField]
        private int _fontSize = 24;
        [SerializeField]
        private FontStyle _fontStyle;
        [SerializeField]
        private Color _fontColor;
        [SerializeField]
        private Vector2 _anchors = new Vector2(.9f, .9f);

        private int _fps;
        private GUIContent _content;
        private GUIStyle _style;

        /// <summary>
        /// Content and style are created once and then only mutated, so OnGUI, which can run
        /// several times a frame, doesn't allocate.
        /// </summary>
        private GUIContent Content => _content ?? (_content = new GUIContent(string.Empty));
        private GUIStyle Style => _style ?? (_style = new GUIStyle());

        private void Update()
        {
            // Rate comes from the last frame alone and ignores Time.timeScale; the cast truncates,
            // so a 0.016 s frame reads 62 rather than 62.5.
            _fps = (int)(1f / Time.unscaledDeltaTime);
        }

        private void OnGUI()
        {
            Content.text = _fps.ToString();
            Style.fontSize = _fontSize;
            Style.fontStyle = _fontStyle;
            Style.normal.textColor = _fontColor;

            this.GuiBox(Content, Style, _anchors);
        }
    }
}
