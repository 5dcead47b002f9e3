/*
 * Sets a bool target to whether any listed Reference currently holds a value. It listens to the
 * references while enabled and recomputes on each change. It also recomputes right after
 * subscribing, so the target is correct from enable onward.
 */
using System;
using System.Collections.Generic;
using Rentetor.Tools.References;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Reference = Rentetor.Tools.References.Reference;

namespace Rentetor.Tools.GUI
{
    internal class HasAnyReferenceTarget : MonoBehaviour
    {
        [SerializeField] private List<Reference> _references;
        [SerializeField] private BoolTarget _target;

        /// <summary>
        /// Holds the references actually subscribed, so unsubscribing reaches the same set even if
        /// _references was edited meanwhile.
        /// </summary>
        private List<Reference> _registered;

        private Action _onReferenceChangeCallback;
        private Action OnReferenceChangeCallback => _onReferenceChangeCallback ??= OnReferenceChanged;

        private void OnEnable()
        {
            Register(true);
        }

        private void OnDisable()
        {
            Register(false);
        }

        protected void UpdateCondition()
        {
            _target.SafeSetValue(CheckCondition());
        }

        protected bool CheckCondition()
        {
            // Stops at the first reference with a value, so an empty list yields false.
            foreach (var reference in _references)
                if (reference.HasValue) return true;

            return false;
        }

        private void Register(bool toggle)
        {
            _references.Listen(ref _registered, this, OnReferenceChangeCallback, toggle);
            // On unregistering, the target keeps its last value.
            if (!toggle) return;

            UpdateCondition();
        }

        private void OnReferenceChanged()
        {
            UpdateCondition();
        }

        private void OnListReferenceChanged()
        {
            // Re-syncs subscriptions after the list changes: it subscribes only when the component
            // can run and is active, otherwise it unsubscribes.
            Register(this.SafeCanExecute() && this.IsActiveAndEnabled());
        }
    }
}
