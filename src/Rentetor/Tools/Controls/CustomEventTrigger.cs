/*
 * An EventTrigger that also forwards pointer down, click, enter and exit events to code listeners
 * added with Listen, on top of the entries set in the inspector. Each override runs the base
 * handler first, then each listener in the order it was registered.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Controls
{
    [AddComponentMenu("Rentetor/Tools/Controls/CustomEventTrigger")]
    public class CustomEventTrigger : EventTrigger
    {
        private List<IEventTriggerListener> _listeners = null;

        /// <summary>
        /// Created on first use with room for ten listeners.
        /// </summary>
        private List<IEventTriggerListener> Listeners => _listeners ??= new(10);

        /// <summary>
        /// Null is ignored. Adding the same listener twice makes it run twice per event, and
        /// removing it takes out one entry.
        /// </summary>
        public void Listen(IEventTriggerListener listener, bool toggle)
        {
            if (listener == null)
            {
                return;
            }

            if (toggle)
            {
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Trigger(eventData, EventTriggerType.PointerDown);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            Trigger(eventData, EventTriggerType.PointerClick);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            Trigger(eventData, EventTriggerType.PointerEnter);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            Trigger(eventData, EventTriggerType.PointerExit);
        }

        private void Trigger(PointerEventData eventData, EventTriggerType eventType)
        {
            // Listeners must not call Listen during this loop, because changing the list while
            // enumerating it throws.
            foreach (var listener in Listeners)
            {
                listener?.Trigger(eventData, eventType);
            }
        }
    }
}
