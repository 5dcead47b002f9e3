/*
 * Sends each scroll event through the base preprocessing as PointerEventData for IScrollHandler.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation {
    public class ScrollEventTriggerPreprocessor : AEventTriggerPreprocessor, IScrollHandler {
        public void OnScroll(PointerEventData eventData) {
            EventPreprocess<PointerEventData, IScrollHandler>(eventData);
        }
    }
}
