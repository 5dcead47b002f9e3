/*
 * Event system handler interfaces for the three phases of a submit: down, hold and up. Each one
 * receives base event data.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Navigation
{
    public interface ISubmitDownHandler : IEventSystemHandler
    {
        void OnSubmitDown(BaseEventData eventData);
    }
    public interface ISubmitHoldHandler : IEventSystemHandler
    {
        void OnSubmitHold(BaseEventData eventData);
    }
    public interface ISubmitUpHandler : IEventSystemHandler
    {
        void OnSubmitUp(BaseEventData eventData);
    }
}
