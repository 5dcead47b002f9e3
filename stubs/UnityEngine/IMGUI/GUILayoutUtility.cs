// Stand-in for UnityEngine.GUILayoutUtility (Unity's IMGUI module): reserving layout rects and reading
// the last one. As in Unity, the Layout pass gives a placeholder rect (0, 0, 1, 1); later passes the placed one.
using StandIn;

namespace UnityEngine
{
    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height) => GetRect(width, height, GUIStyle.none, null);

        public static Rect GetRect(float width, float height, GUIStyle style) => GetRect(width, height, style, null);

        public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
            => GetRect(width, height, GUIStyle.none, options);

        /// <summary>Reserves room for a rect of that size, placed and stretched as the style and options say.</summary>
        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options)
        {
            return GuiState.NextRect(GuiLayoutEntry.ForSize(width, height, style, options));
        }

        public static Rect GetRect(GUIContent content, GUIStyle style) => GetRect(content, style, null);

        /// <summary>Reserves room for content shown in style.</summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GuiState.NextRect(GuiLayoutEntry.ForContent(content, style, options));
        }

        /// <summary>The rect of the last layout entry or group (closed groups included).</summary>
        public static Rect GetLastRect()
        {
            return GuiState.LastRect;
        }
    }
}
