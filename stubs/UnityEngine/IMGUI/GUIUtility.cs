// Stand-in for UnityEngine.GUIUtility (Unity's IMGUI module): control ids and the GUI matrix helpers.
using StandIn;

namespace UnityEngine
{
    public static class GUIUtility
    {
        /// <summary>
        /// A new id for a control: ids count up from 1 in each pass, so the same calls get the same ids in
        /// every pass of a frame.
        /// </summary>
        public static int GetControlID(FocusType focus)
        {
            return ++GuiState.LastControlId;
        }

        public static int GetControlID(int hint, FocusType focus)
        {
            return ++GuiState.LastControlId;
        }

        /// <summary>Scales what is drawn after by scale around pivot (GUI coordinates), by changing GUI.matrix.</summary>
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.Translate(pivot) * Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.Translate(-pivot) * GUI.matrix;
        }
    }
}
