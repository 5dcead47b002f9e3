/*
 * Tracks whether the pointer is over and pressed on this UI object and keeps the latest
 * PointerEventData. Enter/exit and down/up changes are passed to registered callbacks as a
 * true/false flag. While enabled, the object registers itself with a PointerHandlerReference asset
 * so other code can reach it. State is reset on both enable and disable, so nothing carries over
 * between activations.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rentetor.Tools.Controls
{
    public class PointerHandlerCanvas : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private PointerHandlerReference _reference;
        private PointerEventData _pointerEventData;
        private bool _isIn;
        private bool _isDown;
        private OnPointerBoolCallback _onPointerEnterCallback;
        private OnPointerBoolCallback _onPointerDownCallback;
        public PointerEventData PointerEventData => _pointerEventData;
        public bool IsIn => _isIn;
        public bool IsDown => _isDown;

        /// <summary>
        /// Callbacks are multicast: one added twice is invoked twice, and each removal takes out
        /// one copy.
        /// </summary>
        public void RegisterPointerEnter(OnPointerBoolCallback callback, bool toggle)
        {
            if (toggle)
            {
                _onPointerEnterCallback += callback;
            }
            else
            {
                _onPointerEnterCallback -= callback;
            }
        }

        public void RegisterPointerDown(OnPointerBoolCallback callback, bool toggle)
        {
            if (toggle)
            {
                _onPointerDownCallback += callback;
            }
            else
            {
                _onPointerDownCallback -= callback;
            }
        }

        private void OnEnable()
        {
            // State is reset before registering, so code reaching this object through the
            // reference never sees values from an earlier activation.
            _pointerEventData = null;
            _isIn = false;
            _isDown = false;
            _reference.RegisterObject(this, true);
        }

        private void OnDisable()
        {
            _reference.RegisterObject(this, false);
            _pointerEventData = null;
            _isIn = false;
            _isDown = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isIn = true;
            _pointerEventData = eventData;
            _onPointerEnterCallback?.Invoke(eventData, true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isIn = false;
            _pointerEventData = eventData;
            _onPointerEnterCallback?.Invoke(eventData, false);
            // Event data is cleared only after the exit callbacks have run, so they can still read
            // it through PointerEventData.
            _pointerEventData = null; 
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _isDown = true;
            _pointerEventData = eventData;
            _onPointerDownCallback?.Invoke(eventData, true);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _isDown = false;
            _pointerEventData = eventData;
            _onPointerDownCallback?.Invoke(eventData, false);
            // A release outside drops the stored event, while a release inside keeps it as the
            // hover event.
            if (!_isIn)
            {
                _pointerEventData = null;
            }
        }

        public delegate void OnPointerCallback(PointerEventData enventData);

        public delegate void OnPointerBoolCallback(PointerEventData enventData, bool toggle);
    }
}
