// Stand-in for UnityEngine.GUILayoutOption (Unity's IMGUI module): one sizing option given to a GUILayout
// call, made by GUILayout.Width, MinWidth, MaxWidth, Height, MinHeight, MaxHeight, ExpandWidth, ExpandHeight.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            FixedWidth,
            FixedHeight,
            MinWidth,
            MaxWidth,
            MinHeight,
            MaxHeight,
            StretchWidth,
            StretchHeight,
        }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }

        public override string ToString()
        {
            return type + ": " + value;
        }
    }
}
