/*
 * Publishes the AND of a list of child StateConditions. On enable it subscribes to every child and
 * publishes the combined result; after that, any child change publishes it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    [AddComponentMenu(nameof(Rentetor) + "/" + nameof(GUI) + "/" + nameof(AndStateCondition))]
    internal class AndStateCondition : StateCondition
    {
        [SerializeField] private List<StateCondition> _conditions;

        private Action<bool> _onConditionChangeCallback;
        private Action<bool> OnConditionChangeCallback => _onConditionChangeCallback ??= toggle =>
        {
            // A child that reports false sends false at once without asking the others. A child
            // that reports true still needs every child to pass through CheckCondition.
            CallOnConditionChange(toggle && CheckCondition());
        };

        private void OnEnable()
        {
            Register(true);
            CallOnConditionChange(CheckCondition());
        }

        private void OnDisable()
        {
            Register(false);
        }

        protected override bool CheckCondition()
        {
            // Stops at the first failing child, so an empty list counts as true.
            foreach (var condition in _conditions)
                if (!condition.TryCheckCondition()) return false;

            return true;
        }

        private void Register(bool toggle)
        {
            foreach (var condition in _conditions)
            {
                condition.Register(OnConditionChangeCallback, toggle, this);
            }
        }
    }
}
