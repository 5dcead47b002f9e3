/*
 * Shows a draggable IMGUI window that lists, as a grid of buttons, the admin interfaces that can
 * be activated, and clicking a button toggles that interface. A configured input action shows or
 * hides the bar. Nothing is drawn while no admin interface is enabled.
 */
using Rentetor.Tools.GUI;
using Rentetor.Tools.Inputs;
using UnityEngine;

namespace Rentetor.Tools.IMGUI
{
    public class AdminInterfacesTaskBar : MonoBehaviour
    {
        [SerializeField] protected InputActionValueRef _triggerAction;

        private bool Active {get; set;}

        [SerializeField] private float _minHeight = 50;
        [SerializeField] private bool _dynamicSize = true;
        [SerializeField] private Rect _windowRect = new Rect(540, 0, 500, 150);
        [SerializeField] protected string _windowName = "Task Bar";
        /// <summary>
        /// Taken from the same counter as the admin interface windows, so the bar's window id never
        /// equals one of theirs.
        /// </summary>
        private readonly int _windowId = BaseAdminInterface.GetWindowId();

#region IMGUI
        private void Update()
        {
            if (_triggerAction.SafeIsTriggerred())
                Active = !Active;
        }

        private void OnGUI()
        {
            if (!Active
                || BaseAdminInterface.AllActiveAdminInterface.IsNullOrEmpty())
                return;

            _windowRect = UnityEngine.GUI.Window(_windowId, _windowRect, Draw, _windowName);
        }

        void Draw(int windowId)
        {
            using (new GUILayout.VerticalScope())
                if(ImguiGridLayout.ButtonGrid(_windowRect.width, BaseAdminInterface.ActiveableAdminInterfaces, out var button))
                    button.Toggle();

            // The layout rect is only valid during Repaint. For example, a button grid 100 high
            // with _minHeight 50 gives a window 150 high.
            if (_dynamicSize && Event.current.type == EventType.Repaint)
            {
                var rect = GUILayoutUtility.GetLastRect();
                _windowRect.height = rect.height + _minHeight;
            }

            // Make the window be draggable by the top title bar.
            UnityEngine.GUI.DragWindow(new Rect(0, 0, 10000, 20));
        }
#endregion
    }
}
