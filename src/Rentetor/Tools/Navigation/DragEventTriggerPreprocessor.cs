/*
 * Receives Unity's drag events and hands each one to EventPreprocess, typed with the handler
 * interface it arrived on.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public class DragEventTriggerPreprocessor : AEventTriggerPreprocessor,
        IBeginDragHandler, IDragHandler, IEndDragHandler,
        IInitializePotentialDragHandler
    {
        public void OnBeginDrag(PointerEventData eventData) => EventPreprocess<PointerEventData, IBeginDragHandler>(eventData);
        public void OnDrag(PointerEventData eventData) => EventPreprocess<PointerEventData, IDragHandler>(eventData);
        public void OnEndDrag(PointerEventData eventData) => EventPreprocess<PointerEventData, IEndDragHandler>(eventData);
        public void OnInitializePotentialDrag(PointerEventData eventData) => EventPreprocess<PointerEventData, IInitializePotentialDragHandler>(eventData);
    }
}
