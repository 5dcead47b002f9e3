/*
 * Marks a UI element as a popup source that the popups controller can open directly. Open and
 * close events are relayed to subscribers as a single bool callback: true on open, false on close.
 * The virtual child comes from the reference asset when one is assigned, otherwise from the
 * serialized transform.
 */
using System;
using Rentetor.Tools.References;
using UnityEngine;
using UnityEngine.Serialization;

namespace Rentetor.Tools.GUI.Popups
{
    public class PopupTrigger : MonoBehaviour
    {
        [SerializeField] private RectTransformReference _optionalVirtualChildReference;
        [SerializeField] private RectTransform _optionalVirtualChild;
        [SerializeField] private bool _matchOnly;
        
        private Action<bool> _onOpen;

        private RectTransform _rect;
        /// <summary>
        /// Cached on first access; stays null if the object has no RectTransform.
        /// </summary>
        public RectTransform Rect => _rect ??= this.transform as RectTransform;

        public RectTransform OptionalVirtualChild => _optionalVirtualChildReference ?
            _optionalVirtualChildReference.Object : _optionalVirtualChild;

        public bool IsMatchOnly => _matchOnly;

        public void Listen(Action<bool> listener, bool listen)
        {
            if(listen)
                _onOpen += listener;
            else
                _onOpen -= listener;
        }

        public void OnOpen() => _onOpen?.Invoke(true);
        public void OnClose() => _onOpen?.Invoke(false);
    }
}
