/*
 * Exposes an FsmCondition as a StateCondition and mirrors each result into a bool target. Only
 * conditions that implement IUpdateable push changes. Any other condition is evaluated on enable
 * and whenever it is polled through CheckCondition.
 */
using System;
using Rentetor.Tools.FSM;
using Rentetor.Tools.ValueTarget;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu(nameof(Rentetor) + "/" + nameof(GUI) + "/" + nameof(FSMConditionStateConditionComponent))]
    internal class FSMConditionStateConditionComponent : StateCondition
    {
        [SerializeField] private FsmCondition _condition;
        [SerializeField] private BoolTarget _target;

        private Action _onConditionChangeCallback;
        private Action OnConditionChangeCallback => _onConditionChangeCallback ??= OnConditionChange;

        private void OnEnable()
        {
            Register(true);
            OnConditionChange();
        }

        private void OnDisable()
        {
            Register(false);
        }

        protected override bool CheckCondition()
        {
            // With no condition set, the result is false.
            if (!_condition) return false;

            return _condition.IsValid();
        }

        private void OnConditionChange()
        {
            OnConditionChange(CheckCondition());
        }

        private void OnConditionChange(bool value)
        {
            // The target is written before listeners are told, so it already holds the new value
            // when they react.
            _target.SafeSetValue(value);
            CallOnConditionChange(value);
        }

        private void Register(bool toggle)
        {
            // Conditions that are not updatable cannot notify, so no subscription is made.
            if (_condition is not IUpdateable updateable) return;

            updateable.RegisterUpdateCallback(OnConditionChangeCallback, toggle);
        }

        private bool ValidateCondition(FsmCondition condition)
        {
            // Accepts either no condition or an updatable one, the only kind Register can listen
            // to.
            return condition.IsNull() || condition is IUpdateable;
        }
    }
}
