/*
 * Mirrors a popup trigger's on/off signal into a bool target while this component is enabled. The
 * target is forced to false both before subscribing and after unsubscribing, so it never stays on
 * once listening stops.
 */
using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI.Popups
{
    internal class PopupActivation : MonoBehaviour
    {
        [SerializeField]
        private PopupTrigger _popupTrigger;
        
        [SerializeField]
        private BoolTarget _target;
        
        private Action<bool> _onPopupTriggerCallback;
        /// <summary>
        /// Created once so that the subscribe call and the unsubscribe call pass the same delegate
        /// instance.
        /// </summary>
        private Action<bool> OnPopupTriggerCallback => _onPopupTriggerCallback ??= OnPopupTrigger;
        
        private void OnEnable()
        {
            OnPopupTrigger(false);
            _popupTrigger.Listen(OnPopupTriggerCallback, true);
        }

        private void OnDisable()
        {
            _popupTrigger.Listen(OnPopupTriggerCallback, false);
            OnPopupTrigger(false);
        }
        
        private void OnPopupTrigger(bool toggle)
        {
            _target.SafeSetValue(toggle);
        }
    }
}
