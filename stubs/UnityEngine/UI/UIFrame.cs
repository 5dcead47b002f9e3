// Stand-in machinery (not a Unity type): hooks the UI into the stand-in host's frame. After LateUpdate,
// as Unity does before rendering: root canvases follow the screen, rect dimension changes are sent,
// then the layout and graphic rebuilds run. At the end of a frame the given input stops counting as
// new; a host reset clears every UI registry.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    internal static class UIFrame
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Host.AfterLateUpdate += AfterLateUpdate;
            Host.FrameEnded += BaseInput.EndFrame;
            Host.Resetting += Reset;
        }

        private static void AfterLateUpdate()
        {
            UnityEngine.Canvas.UpdateAll();
            UnityEngine.RectTransform.CheckAll();
            UnityEngine.Canvas.RaisePreWillRender();
            CanvasUpdateRegistry.PerformUpdate();
            UnityEngine.Canvas.RaiseWillRender();
        }

        private static void Reset()
        {
            UnityEngine.Canvas.ResetAll();
            UnityEngine.RectTransform.ResetAll();
            CanvasUpdateRegistry.ResetAll();
            Graphic.ResetAll();
            Selectable.ResetAll();
            EventSystem.ResetAll();
            BaseRaycaster.ResetAll();
            BaseInput.ResetAll();
        }
    }
}
