/*
 * A condition that mirrors a bool getter. While enabled, it forwards each value the getter reports
 * to condition listeners, and on enable it also announces the current value once. With no getter
 * assigned, the condition reads false and nothing is registered.
 */
using System;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu("Rentetor/GUI/" + "StateConditionTargetGet")]
    internal class StateConditionTargetGet : StateCondition
    {
        [SerializeField] private BoolTargetGetter _targetGetter;

        private Action<bool> _onTargetChangeCallback;
        /// <summary>
        /// Cached so the getter receives the same delegate when registering and when unregistering.
        /// </summary>
        private Action<bool> OnTargetChangeCallback => _onTargetChangeCallback ?? (_onTargetChangeCallback = toggle => CallOnConditionChange(toggle));

        private void OnEnable()
        {
            Register(true);
            // Sends the current value right after subscribing, so listeners get a value on enable
            // even if the getter never changes.
            CallOnConditionChange(CheckCondition());
        }

        private void OnDisable()
        {
            Register(false);
        }

        protected override bool CheckCondition()
        {
            if (!_targetGetter)
            {
                return false;
            }
            return _targetGetter.GetValue();
        }

        private void Register(bool toggle)
        {
            if (_targetGetter)
            {
                _targetGetter.Register(this, OnTargetChangeCallback, toggle);
            }
        }
    }
}
