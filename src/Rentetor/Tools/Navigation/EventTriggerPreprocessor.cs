/*
 * Gives a GameObject one place where a wide set of Unity UI events (pointer, drop, selection,
 * move, submit and cancel) is passed to other components on the same object before normal
 * handling. Each Unity callback picks the preprocessor interface that matches its event-data type
 * and handler interface, then calls the shared generic method in the abstract base. The base
 * collects every matching preprocessor component and runs each one in turn. The combined result is
 * true only when all of them agree.
 */
using Rentetor.Tools.Pool;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public class EventTriggerPreprocessor : AEventTriggerPreprocessor, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDropHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        /// <summary>
        /// Each callback passes its own handler interface as THandler, so only preprocessors
        /// written for that exact event are found.
        /// </summary>
        public void OnCancel(BaseEventData eventData)
        {
            EventPreprocess<BaseEventData, ICancelHandler>(eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            EventPreprocess<BaseEventData, IDeselectHandler>(eventData);
        }

        public void OnDrop(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IDropHandler>(eventData);
        }

        public void OnMove(AxisEventData eventData)
        {
            EventPreprocess<AxisEventData, IMoveHandler>(eventData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IPointerClickHandler>(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IPointerDownHandler>(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IPointerEnterHandler>(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IPointerExitHandler>(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            EventPreprocess<PointerEventData, IPointerUpHandler>(eventData);
        }

        public void OnSelect(BaseEventData eventData)
        {
            EventPreprocess<BaseEventData, ISelectHandler>(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            EventPreprocess<BaseEventData, ISubmitHandler>(eventData);
        }

        public void OnUpdateSelected(BaseEventData eventData)
        {
            EventPreprocess<BaseEventData, IUpdateSelectedHandler>(eventData);
        }
    }

    public abstract class AEventTriggerPreprocessor : MonoBehaviour
    {
        /// <summary>
        /// Borrows a list from the pool, fills it with every component on this GameObject that
        /// implements the matching preprocessor interface, then returns the list to the pool. With
        /// no preprocessors the result stays true.
        /// </summary>
        protected bool EventPreprocess<TEventData, THandler>(TEventData eventData)
            where TEventData : BaseEventData where THandler : IEventSystemHandler
        {
            bool result = true;

            var preprocess = UnityListPool<IEventSystemHandlerPreprocessor<TEventData, THandler>>.Get();
            GetComponents(preprocess);

            foreach (var processor in preprocess)
            {
                // The non-short-circuit &= still runs every processor after one returns false. For
                // example, results true, false, true give false, and all three have run.
                result &= processor.Preprocess(eventData);
            }

            UnityListPool<IEventSystemHandlerPreprocessor<TEventData, THandler>>.Release(preprocess);

            return result;
        }
    }
}
