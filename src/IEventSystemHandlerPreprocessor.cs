/*
 * Declares a hook that takes event data aimed at one handler type and returns a bool.
 */
using UnityEngine.EventSystems;

public interface IEventSystemHandlerPreprocessor<TEventData, THandler>
    where TEventData : BaseEventData
    where THandler : IEventSystemHandler
{
    bool Preprocess(TEventData eventData);
}
