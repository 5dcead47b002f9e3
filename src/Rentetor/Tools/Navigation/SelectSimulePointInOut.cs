using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation {
    /// <summary>
    /// Turns select and deselect into pointer enter and exit on this object, so hover visuals also
    /// respond to controller focus.
    /// </summary>
    public class SelectSimulePointInOut : MonoBehaviour, ISelectHandler, IDeselectHandler {
        public void OnSelect(BaseEventData eventData) {
            var eventData2 = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(gameObject, eventData2, ExecuteEvents.pointerEnterHandler);
        }

        public void OnDeselect(BaseEventData eventData) {
            var eventData2 = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(gameObject, eventData2, ExecuteEvents.pointerExitHandler);
        }
    }
}
