/*
 * Holds cached ExecuteEvents delegates for the custom submit-down, submit-up and submit-hold
 * handler interfaces. Each delegate is stored once in a static field, so callers reuse one
 * instance for every dispatch.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public static class ExecuteSubmitEvents
    {
        /// <summary>
        /// The overloaded Execute methods share one name, and the field's delegate type picks which
        /// overload binds here.
        /// </summary>
        private static readonly ExecuteEvents.EventFunction<ISubmitDownHandler> _submitDownHandler = Execute;
        private static void Execute(ISubmitDownHandler handler, BaseEventData eventData) => handler.OnSubmitDown(eventData);
        public static ExecuteEvents.EventFunction<ISubmitDownHandler> SubmitDownHandler => _submitDownHandler;
        
        private static readonly ExecuteEvents.EventFunction<ISubmitUpHandler> _submitUpHandler = Execute;
        private static void Execute(ISubmitUpHandler handler, BaseEventData eventData) => handler.OnSubmitUp(eventData);
        public static ExecuteEvents.EventFunction<ISubmitUpHandler> SubmitUpHandler => _submitUpHandler;
        
        private static readonly ExecuteEvents.EventFunction<ISubmitHoldHandler> _submitHoldHandler = Execute;
        private static void Execute(ISubmitHoldHandler handler, BaseEventData eventData) => handler.OnSubmitHold(eventData);
        public static ExecuteEvents.EventFunction<ISubmitHoldHandler> SubmitHoldHandler => _submitHoldHandler;
    }
}
