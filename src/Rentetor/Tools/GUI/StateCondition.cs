/*
 * Base class for components that expose a yes/no condition. Subclasses compute it in
 * CheckCondition and announce changes through CallOnConditionChange, which invokes every callback
 * added through Register. Listener objects are kept in a list and added and removed in step with
 * their callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    public abstract class StateCondition : MonoBehaviour
    {
        private Action<bool> _onConditionChange;
        private List<UnityEngine.Object> _listeners;

        protected abstract bool CheckCondition();

        private List<UnityEngine.Object> Listeners => _listeners ?? (_listeners = new List<UnityEngine.Object>());

        public void Register(Action<bool> callback, bool toggle, UnityEngine.Object listener)
        {
            if (toggle)
            {
                Listeners.Add(listener);
                _onConditionChange += callback;
                return;
            }

            _onConditionChange -= callback;
            Listeners.Remove(listener);
        }

        /// <summary>
        /// Evaluates the condition at call time and does not raise the change event.
        /// </summary>
        public bool TryCheckCondition()
        {
            return CheckCondition();
        }

        protected void CallOnConditionChange(bool toggle)
        {
            _onConditionChange?.Invoke(toggle);
        }
    }
}
