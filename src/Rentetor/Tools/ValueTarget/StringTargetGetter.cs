/*
 * Exposes the string it receives to other objects. Listeners register a callback, and each value
 * set on this target is broadcast to every registered callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.ValueTarget
{
    using static ExecuteAlways;

    public class StringTargetGetter : StringTarget, ITargetGetter<string>
    {
        private Action<string> _onValueChange;
        private List<UnityEngine.Object> _listeners = null;
        /// <summary>
        /// The listener list is created lazily on first registration.
        /// </summary>
        private List<UnityEngine.Object> Listeners => _listeners ?? (_listeners = new());

        public void Register(UnityEngine.Object listener, Action<string> callback, bool toggle)
        {
            if (toggle)
            {
                // Registering the same callback twice subscribes it twice, so it is invoked twice
                // per value.
                _onValueChange += callback;
                Listeners.Add(listener);
            }
            else
            {
                // Removal takes out one matching listener and one matching callback.
                Listeners.Remove(listener);
                _onValueChange -= callback;
            }
        }

        protected override void UpdateTarget(string value)
        {
            // With no subscribers, nothing happens.
            _onValueChange?.Invoke(value);
        }
    }
}
