/*
 * Receives pointer event data together with the event trigger type that fired.
 */
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Controls
{
    public interface IEventTriggerListener
    {
        void Trigger(PointerEventData eventData, EventTriggerType triggerType);
    }
}
