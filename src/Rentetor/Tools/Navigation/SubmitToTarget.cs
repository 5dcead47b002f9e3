/*
 * Forwards each submit phase (submit, down, hold and up) to _target, using one reused
 * BaseEventData and the matching handler functor. The incoming event is marked used only when
 * _target had a handler and that handler marked the forwarded data used. Otherwise the incoming
 * event stays unused for other handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;

namespace Rentetor.Tools.Navigation {
    public class SubmitToTarget : MonoBehaviour, ISubmitHandler, ISubmitDownHandler, ISubmitHoldHandler, ISubmitUpHandler {
        [SerializeField]
        private GameObject _target;

        private BaseEventData _baseEventData;

        private BaseEventData BaseEventData => _baseEventData ??= new BaseEventData(EventSystem.current);

        public void OnSubmit(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }
            if(ExecuteEvent<ISubmitHandler>(ExecuteEvents.submitHandler)) {
                eventData.Use();
            }
        }

        public void OnSubmitUp(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }
            if(ExecuteEvent<ISubmitUpHandler>(ExecuteSubmitEvents.SubmitUpHandler)) {
                eventData.Use();
            }
        }

        public void OnSubmitHold(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }
            if(ExecuteEvent<ISubmitHoldHandler>(ExecuteSubmitEvents.SubmitHoldHandler)) {
                eventData.Use();
            }
        }
        public void OnSubmitDown(BaseEventData eventData) {
            if(eventData.used) {
                return;
            }
            if(ExecuteEvent<ISubmitDownHandler>(ExecuteSubmitEvents.SubmitDownHandler)) {
                eventData.Use();
            }
        }
        private bool ExecuteEvent<T>(ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler {
            var data = BaseEventData;
            // Reset clears the used flag left by the previous dispatch, so the data.used check
            // reflects only this call.
            data.Reset();
            return ExecuteEvents.Execute(_target, data, functor) && data.used;
        }
    }
}
