/*
 * Passes a watched InputAction on to any number of subscribers through a callback list.
 * Subscribers join or leave through Register. Only the UpdateTarget(InputAction) override notifies
 * them, and the other two base hooks do nothing here.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.Inputs;
using Rentetor.Tools.ValueTarget;
using UnityEngine.InputSystem;

namespace Rentetor.Tools.Navigation
{
    public class InputActionTargetGetter : InputActionTarget, ITargetGetter<InputAction>
    {
        private Action<InputAction> _onValueChange = null;
        private List<UnityEngine.Object> _listeners = null;
        private List<UnityEngine.Object> Listeners
        {
            get => _listeners ?? (_listeners = new List<UnityEngine.Object>());
        }
        
        /// <summary>
        /// toggle true subscribes and false unsubscribes. Registering twice adds the callback
        /// twice, so it fires twice. Removing a callback that was never added leaves the delegate
        /// unchanged.
        /// </summary>
        public void Register(UnityEngine.Object listener, Action<InputAction> callback, bool toggle)
        {
            if (toggle)
            {
                _onValueChange += callback;
                Listeners.Add(listener);
            }
            else
            {
                Listeners.Remove(listener);
                _onValueChange -= callback;
            }
        }
        
        protected override void UpdateTarget(InputAction value)
        {
            _onValueChange?.Invoke(value);
        }

        protected override void UpdateTarget(InputAction action, InputActionChange change) { }
        
        protected override void UpdateTargetOnValidChange(InputAction action) { }
    }
}
